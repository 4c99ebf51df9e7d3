/*
 * Models one grammar nonterminal and emits, through NVelocity templates, its parser function,
 * error handler, PSI source and semantic interfaces, stub class, navigators, visitor methods,
 * element creators and tests. Preprocess attaches the rule tree to this owner and records incoming
 * references. Labels, roles and role info are then read from the rule, and CalcGenerationInfo
 * turns roles into generated getters kept in a GenerationInformation; interfaces derive theirs
 * from their extending nonterminals. Super nonterminals are found by scanning the grammar for
 * interfaces that list this one. Many naming methods defer to ResultNonterminal, and several
 * results are cached until ResetCachedData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Multilevel;
using JetBrains.MelbeTra.PsiGen.Output;
using JetBrains.MelbeTra.PsiGen.Rules;
using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;

namespace JetBrains.MelbeTra.PsiGen
{
    using JetBrains.MelbeTra.PsiGen.Util;

    /// <summary>
    /// Most generation code branches on IsInterface (a choice among extending nonterminals),
    /// IsPrivate, IsAbstract and ResultNonterminal. When ResultNonterminal is set, this nonterminal
    /// is auxiliary: interface names, element type and super lookups are taken from that target
    /// instead.
    /// </summary>
    public class Nonterminal : Symbol
    {
        /// <summary>
        /// Grammar paths of advanced getters, added by GenerationInformation.AddAdvancedGetter;
        /// ValidatePsi checks each path against the grammar.
        /// </summary>
        private readonly List<Grammar.Path> myGrammarPaths = new List<Grammar.Path>();

        /// <summary>
        /// Rules in other nonterminals that refer to this one, filled by RuleVisitorPreprocess
        /// while those nonterminals are preprocessed; GetInEdges turns each entry into one incoming
        /// edge.
        /// </summary>
        private readonly List<Rule> myReferencedRules = new List<Rule>();

        /// <summary>
        /// Built once in the constructor around this instance; GenerateParser uses it only when no
        /// MultilevelParserGenerator is set.
        /// </summary>
        private readonly MyParserBodyGenerator myParserBodyGenerator;

        /// <summary>
        /// Filled on first use by GetExtendingNonterminals for interfaces only; null means not
        /// computed yet or cleared by ResetCachedData.
        /// </summary>
        private Nonterminal[] myCachedExtendingNonterminals;

        /// <summary>
        /// Filled by GetLabels or PrepareToTransform and kept from then on.
        /// </summary>
        private List<Label> myCachedLabels;

        /// <summary>
        /// Built by GetNameToTypeMap from parameters and labels.
        /// </summary>
        private Dictionary<String, INamedValueType> myCachedNameToTypeMap;

        /// <summary>
        /// Holds the rule's role info only when CanCacheRoleInfo allows it; otherwise every
        /// GetRoleInfo call recomputes it.
        /// </summary>
        private RoleInfo myCachedRoleInfo;

        /// <summary>
        /// Same caching rule as the role info: filled only when the nonterminal has no role
        /// parameters.
        /// </summary>
        private List<Role> myCachedRoleList;

        /// <summary>
        /// Set once CalcGenerationInfo has run, so the recursive calls made for interface
        /// nonterminals compute each extender at most once.
        /// </summary>
        private bool myGenerationInfoBuilt;

        /// <summary>
        /// Written only through the IsFakeStub setter and read by GeneratePsiStub, where it changes
        /// the abstract flag and the implemented interface list.
        /// </summary>
        private bool myIsFakeStub;

        private bool myIsInterface;

        /// <summary>
        /// Computed by CalcSuperNonterminals from a scan of the whole grammar; null until then and
        /// after ResetCachedData.
        /// </summary>
        private Nonterminal[] mySuperNonterminals;

        /// <summary>
        /// Starts as an empty array, so the parameter loops work before any parameters are
        /// assigned.
        /// </summary>
        private NonterminalParameter[] myParameters = new NonterminalParameter[0];

        /// <summary>
        /// A NotDefinedRule until the grammar assigns a real rule; IsUndefined tests for exactly
        /// this type.
        /// </summary>
        private Rule myRule = new NotDefinedRule();

        public Nonterminal(string name) : base(name)
        {
            // Both sets are created here and have private setters, so callers can add terminal
            // occurrences but never replace the sets.
            NotInFollows = new HashSet<TerminalOccurence>();
            AdditionalFollows = new HashSet<TerminalOccurence>();
            // An empty array keeps CanCacheRoleInfo true, so role info and role lists are cached
            // unless role parameters are assigned.
            RoleParameters = new string[0];
            myParserBodyGenerator = new MyParserBodyGenerator(this);
            // Starts as empty generation info owned by this nonterminal; CalcGenerationInfo later
            // fills it, or replaces it for interfaces.
            GenerationInfo = new GenerationInformation(this);
        }

        public bool IsCustomParseFunction { get; set; }

        public GenerationInformation GenerationInfo { get; private set; }

        public bool IsSemanticDeclaration { get; set; }

        public bool IsNoInternalParseFunction { get; set; }

        /// <summary>
        /// Only this class reads it; GeneratePsiStub asks the template for a generated ToString
        /// exactly when this is false.
        /// </summary>
        public bool IsCustomToString { private get; set; }

        public bool IsCustomConstructor { get; set; }

        public string InterfaceName { get; set; }

        public bool OverrideGetters { get; set; }

        public Rule Rule
        {
            get { return myRule; }
            // Assigning a rule also makes this nonterminal its owner; a null rule is stored
            // without touching any owner.
            set
            {
                myRule = value;
                if (myRule != null)
                {
                    myRule.Owner = this;
                }
            }
        }

        public NonterminalParameter[] Parameters
        {
            get { return myParameters; }
            set { myParameters = value; }
        }

        public bool IsExpectedSymbol { get; set; }

        public string[] RoleParameters { get; set; }

        public bool IsInterface
        {
            get { return myIsInterface; }
            // Turning the flag on marks the rule held at that moment as skipped in the tree, so a
            // rule assigned afterwards is not marked by this setter.
            set
            {
                myIsInterface = value;
                if (myIsInterface)
                {
                    myRule.setSkipInTree(true);
                }
            }
        }

        public bool IsAbstract { get; set; }

        public bool IsPrivate { get; set; }

        public bool ErrorHandling { get; set; }

        public bool IsCustomImpl { get; set; }

        public bool IsCustomInterface { get; set; }

        public bool IsCustomNavigator { get; set; }

        /// <summary>
        /// Write-only; the value is read only inside GeneratePsiStub.
        /// </summary>
        public bool IsFakeStub
        {
            set { myIsFakeStub = value; }
        }

        public string StubBase { private get; set; }

        public string CustomElementType { get; set; }

        public MultilevelParserGenerator MultilevelParserGenerator { get; set; }
        public string CustomElementTypeSet { get; set; }

        public string CustomVisit { get; set; }

        public HashSet<TerminalOccurence> AdditionalFollows { get; private set; }

        public HashSet<TerminalOccurence> NotInFollows { get; private set; }

        /// <summary>
        /// When set, this nonterminal is auxiliary: GetRepresentingNonterminal follows this chain
        /// and the name, element type and super lookups delegate to it.
        /// </summary>
        public Nonterminal ResultNonterminal { get; set; }

        /// <summary>
        /// When set, GenerateSemanticPsiInterfaceStub appends it to the semantic interface's base
        /// list.
        /// </summary>
        public string InterfaceBase { private get; set; }

        public bool HasExternalSemanticInterface { get; set; }

        public bool IsNoInterface { get; set; }

        public bool IsParsingContext { get; set; }

        public string GetFqPsiStubName()
        {
            // Joins the stubs package option and the stub name with a dot, for example package P
            // and stub S give "P.S".
            return Grammar.Options.PsiStubsPackageName + "." + GetPsiStubName();
        }

        public string GetPsiNodeNavigatorName()
        {
            // Appends "Navigator" to the source interface name and passes it through
            // UndecorateInterfaceName; GeneratePsiNodeNavigator uses this as the class name.
            return EnvironmentNames.UndecorateInterfaceName(GetSourcePsiInterfaceName() + "Navigator");
        }

        public string[] GetPhantoms()
        {
            return myRule.getPhantoms();
        }

        private void AddReferencedRule(Rule rule)
        {
            myReferencedRules.Add(rule);
        }

        /// <summary>
        /// Returns the index of the first parameter whose name matches exactly, or -1 when there is
        /// none, including when there are no parameters.
        /// </summary>
        public int GetParameterPosition(String parameterName)
        {
            for (int i = 0; i < myParameters.Length; i++)
            {
                NonterminalParameter parameter = myParameters[i];
                if (parameter.getName().Equals(parameterName))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Looks in the cached labels, which for an interface are the union of its extenders'
        /// labels rather than the labels of its own rule.
        /// </summary>
        public bool IsLabelDefined(String name)
        {
            List<Label> labels = GetLabels();
            foreach (Label label in labels)
            {
                if (label.getName().Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Non-interfaces get a new empty array on every call; for interfaces the list is computed
        /// once and reused until ResetCachedData.
        /// </summary>
        public Nonterminal[] GetExtendingNonterminals()
        {
            if (!myIsInterface)
            {
                return new Nonterminal[0];
            }
            if (myCachedExtendingNonterminals == null)
            {
                myCachedExtendingNonterminals = CalculateExtendingNonterminals();
            }
            return myCachedExtendingNonterminals;
        }

        /// <summary>
        /// Clears the derived data that depends on other nonterminals, so the next calls to the
        /// getters recompute extenders, the name-to-type map, role info, roles and supers.
        /// </summary>
        public void ResetCachedData()
        {
            myCachedExtendingNonterminals = null;
            myCachedNameToTypeMap = null;
            myCachedRoleInfo = null;
            myCachedRoleList = null;
            mySuperNonterminals = null;
        }

        /// <summary>
        /// Each NonterminalRule found by the walk gives one entry, so a nonterminal referenced
        /// twice in the interface's rule appears twice.
        /// </summary>
        private Nonterminal[] CalculateExtendingNonterminals()
        {
            if (!myIsInterface)
            {
                return null;
            }

            var rules = new List<NonterminalRule>();
            getExtendingNonterminalRules(myRule, rules);

            var set = new List<Nonterminal>();
            foreach (NonterminalRule rule in rules)
            {
                set.Add(rule.GetNonterminal());
            }

            return set.ToArray();
        }

        /// <summary>
        /// Collects the nonterminal references that make up an interface's alternatives. A
        /// NonterminalRule is a leaf of the walk and is kept unless the user marked it
        /// skip-in-tree; any other rule is descended into through its SubRules.
        /// </summary>
        private void getExtendingNonterminalRules(Rule rule, List<NonterminalRule> result)
        {
            if (rule is NonterminalRule)
            {
                if (!rule.isUserSkipInTree())
                {
                    result.Add((NonterminalRule) rule);
                }
            }
            else
            {
                // A composite rule marked skip-in-tree by the user hides its whole subtree, so
                // none of the nonterminals inside it count as extenders.
                if (rule.isUserSkipInTree())
                {
                    return;
                }
                foreach (Rule step in rule.SubRules)
                {
                    getExtendingNonterminalRules(step, result);
                }
            }
        }

        /// <summary>
        /// Collects the names declared by this nonterminal itself: its parameter names plus the
        /// labels of its own rule, read directly and not through the label cache, so interfaces do
        /// not pick up their extenders' labels here.
        /// </summary>
        private HashSet<string> GetDeclaredLabels()
        {
            var result = new HashSet<string>();
            for (int i = 0; i < myParameters.Length; i++)
            {
                NonterminalParameter parameter = myParameters[i];
                result.Add(parameter.getName());
            }

            var labels = new List<Label>();
            myRule.labels(labels);
            for (int i = 0; i < labels.Count; i++)
            {
                Label label = labels[i];
                result.Add(label.getName());
            }

            return result;
        }

        /// <summary>
        /// First set and epsilon check are taken from the rule alone.
        /// </summary>
        public void First(HashSet<TerminalOccurence> result)
        {
            myRule.First(result);
        }

        public bool FirstHasEpsilon()
        {
            return myRule.firstHasEpsilon();
        }

        /// <summary>
        /// Expands the shared "PsiInterface" template; the caller supplies the interface name, the
        /// base list, whether toTreeNode is emitted, and the GeneratedInterface whose method
        /// prototypes are rendered.
        /// </summary>
        private void GeneratePsiInterfaceStub(CodeWriter printer, string interfaceName, String extendsList, bool generateToTreeNode, GeneratedInterface generatedInterface)
        {
            GrammarOptions options = Grammar.Options;
            var context = new VelocityContext();
            context.Put("istubpackage", options.PsiInterfacePackageName);
            context.Put("istubname", interfaceName);
            context.Put("extend", extendsList);
            context.Put("getters", generatedInterface.generateMethodPrototypes(printer));
            context.Put("toTreeNode", generateToTreeNode ? "yes" : "no");
            context.Put("sourceInterface", GetFqSourcePsiInterfaceName());
            printer.ExpandTemplate("PsiInterface", context);
        }

        /// <summary>
        /// Builds the base list from the fully qualified source interface names of all supers,
        /// separated by ", ". With supers X and Y it is "X-iface, Y-iface"; with none it falls back
        /// to the PSI element class. A semantic interface, when present, is appended after a bare
        /// comma.
        /// </summary>
        public void GenerateSourcePsiInterfaceStub(CodeWriter printer)
        {
            String list = "";
            Nonterminal[] nonterminals = GetSuperNonterminals();
            bool first = true;
            foreach (Nonterminal nt in nonterminals)
            {
                if (!first)
                {
                    list += ", ";
                }
                list += nt.GetFqSourcePsiInterfaceName();
                first = false;
            }

            if ("".Equals(list))
            {
                list = EnvironmentNames.PsiElementClassFQName;
            }
            if (HasSemanticInterface())
            {
                list = list + "," + GetFqSemanticPsiInterfaceName();
            }

            // The source interface is emitted without toTreeNode and with the source interface's
            // method prototypes.
            GeneratePsiInterfaceStub(printer, GetSourcePsiInterfaceName(), list, false, GenerationInfo.mySourceInterface);
        }

        /// <summary>
        /// Builds the semantic base list from each super's nearest ancestor that has a semantic
        /// interface; supers whose chain has none are skipped, and an empty list falls back to the
        /// semantic PSI element class.
        /// </summary>
        public void GenerateSemanticPsiInterfaceStub(CodeWriter printer)
        {
            String list = "";
            Nonterminal[] nonterminals = GetSuperNonterminals();
            bool first = true;
            for (int i = 0; i < nonterminals.Length; i++)
            {
                // GetSemanticSuperNonterminal throws when it meets a nonterminal with more than
                // one super before finding a semantic interface.
                Nonterminal nt = nonterminals[i].GetSemanticSuperNonterminal();
                if (nt == null)
                {
                    continue;
                }
                if (!first)
                {
                    list += ", ";
                }

                list += nt.GetFqSemanticPsiInterfaceName();
                first = false;
            }

            if (list.Equals(""))
            {
                list = EnvironmentNames.SemanticPsiElementClassFqName;
            }
            if (InterfaceBase != null)
            {
                list = list + ", " + InterfaceBase;
            }

            GeneratePsiInterfaceStub(printer, GetSemanticPsiInterfaceStubName(), list, true, GenerationInfo.mySemanticInterface);
        }

        /// <summary>
        /// Plain getters always yield navigation methods; advanced getters do so only when they are
        /// not bottom-up getters.
        /// </summary>
        private static bool ProducesNavigationMethod(GeneratedMethod method)
        {
            return method is GeneratedGetter || method is GeneratedAdvancedGetter && !((GeneratedAdvancedGetter) method).IsBottomUpGetter();
        }

        /// <summary>
        /// Splits each extender's info into four parallel arrays (source, semantic, navigator, node
        /// navigator) and asks the helper methods for the common part of each; the result is a new
        /// info owned by the given owner.
        /// </summary>
        private static GenerationInformation FindCommonInfo(Nonterminal owner, GenerationInformation[] otherInfos)
        {
            var source = new GeneratedInterface[otherInfos.Length];
            var semantic = new GeneratedInterface[otherInfos.Length];
            var navigatorClasses = new GeneratedClass[otherInfos.Length];
            var nodeNavigatorClasses = new GeneratedClass[otherInfos.Length];
            for (int i = 0; i < otherInfos.Length; i++)
            {
                GenerationInformation info = otherInfos[i];
                source[i] = info.mySourceInterface;
                semantic[i] = info.mySemanticInterface;
                navigatorClasses[i] = info.myNavigatorClass;
                nodeNavigatorClasses[i] = info.myNodeNavigatorClass;
            }

            var result = new GenerationInformation(owner);

            result.mySourceInterface = GeneratedInterface.findCommonInterface(source);
            result.mySemanticInterface = GeneratedInterface.findCommonInterface(semantic);
            result.myNavigatorClass = GeneratedClass.FindCommonClass(navigatorClasses);
            result.myNodeNavigatorClass = GeneratedClass.FindCommonClass(nodeNavigatorClasses);
            return result;
        }

        public GenerationInformation GetGenerationInfo()
        {
            return GenerationInfo;
        }

        /// <summary>
        /// True when the semantic interface has collected any method, or when the grammar declares
        /// an external semantic interface for this nonterminal.
        /// </summary>
        public bool HasSemanticInterface()
        {
            return NeedGenerateSemanticInterface() || HasExternalSemanticInterface;
        }

        private bool NeedGenerateSemanticInterface()
        {
            return !GenerationInfo.mySemanticInterface.isEmpty();
        }

        /// <summary>
        /// Visits the whole rule tree once to set owners and register this nonterminal's references
        /// in the referenced nonterminals, which GetInEdges on those nonterminals depends on.
        /// </summary>
        public void Preprocess()
        {
            myRule.accept(new RuleVisitorPreprocess(this));
        }

        /// <summary>
        /// Only public, non-interface nonterminals have their rule reduced; private and interface
        /// rules keep their shape.
        /// </summary>
        public void TransformRule()
        {
            if (!IsPrivate && !IsInterface)
            {
                myRule.reduce();
            }
        }

        /// <summary>
        /// Auxiliary, abstract and private nonterminals get no generation info of their own here.
        /// </summary>
        public void ComputeGenerationInfo()
        {
            if (IsAuxiliary() || IsAbstract || IsPrivate)
            {
                return;
            }
            CalcGenerationInfo();
        }

        /// <summary>
        /// For every method declared by a super's interface, looks up the method of the same name
        /// in this stub class and copies the declared return type onto it. Each such name is
        /// expected to exist in the stub class; the lookup result is used without a null check.
        /// </summary>
        private void FixReturnTypes(GeneratedInterface superIface)
        {
            foreach (GeneratedMethod method in superIface.GetMethods())
            {
                GeneratedMethod myMethod = GenerationInfo.myStubClass.GetMethod(method.getName());
                myMethod.setReturnType(method.getReturnType());
            }
        }

        /// <summary>
        /// Recomputes semantic return types and, when the target language supports write access,
        /// adds the setters, adders and removers derived from the getters.
        /// </summary>
        public void PropagateGenerationInfo()
        {
            if (IsAuxiliary() || IsAbstract || IsPrivate)
            {
                return;
            }

            GenerationInfo.CalcTrueTypes();

            // The implicit write methods are skipped entirely for target languages that report no
            // write-interface support.
            if (TargetLanguage.getTargetLanguageInfo().isWriteInterfaceSupported())
            {
                GenerationInfo.AddImplicitMethods();
            }
        }

        /// <summary>
        /// Refreshes the semantic return types, pulls shared methods up into the supers'
        /// interfaces, and then, for non-interface nonterminals, makes the stub's return types
        /// match the ones the supers declare.
        /// </summary>
        public void PullUpMethods()
        {
            GenerationInfo.CalcTrueTypes();
            GenerationInfo.PullUpMethods();
            if (!myIsInterface)
            {
                Nonterminal[] supers = GetSuperNonterminals();
                foreach (Nonterminal nt in supers)
                {
                    FixReturnTypes(nt.GetGenerationInfo().mySemanticInterface);
                    FixReturnTypes(nt.GetGenerationInfo().mySourceInterface);
                }
            }
        }

        /// <summary>
        /// Unifies the two types and marks the result multiple if either input is; for (T1, false)
        /// and (T2, true) the result is (T1 unified with T2, true).
        /// </summary>
        public static Tuple<INamedValueType, bool> FindCommonType(Tuple<INamedValueType, bool> t1, Tuple<INamedValueType, bool> t2)
        {
            bool multiple = t1.Item2 || t2.Item2;
            INamedValueType type = t1.Item1.UnifyType(t2.Item1);
            return new Tuple<INamedValueType, bool>(type, multiple);
        }

        /// <summary>
        /// Same rule over a list: the result is multiple when any entry is, and the type is the
        /// common type of all entries.
        /// </summary>
        public static Tuple<INamedValueType, bool> FindCommonType(List<Tuple<INamedValueType, bool>> t)
        {
            bool multiple = false;
            var types = new INamedValueType[t.Count];
            for (int i = 0; i < t.Count; i++)   
            {
                Tuple<INamedValueType, bool> tInfo = t[i];
                if (tInfo.Item2)
                {
                    multiple = true;
                }
                types[i] = tInfo.Item1;
            }

            INamedValueType type = NamedValueTypeUtil.FindCommonType(types);
            return new Tuple<INamedValueType, bool>(type, multiple);
        }

        public static Nonterminal FindCommonSuperNonterminal(Nonterminal[] nts)
        {
            if (nts.Length == 0)
            {
                return null;
            }

            Nonterminal first = nts[0];
            if (nts.Length == 1)
            {
                return first;
            }
            if (first.IsSuperNonterminalFor(nts))
            {
                return first;
            }

            Nonterminal result = null;
            HashSet<Nonterminal> supers = new HashSet<Nonterminal>(first.GetSuperNonterminals());
            // Each pass tests one level of ancestors of the first element; the loop ends when a
            // level has no nonterminals left.
            while (supers.Any())
            {
                var count = 0;
                foreach (Nonterminal candidate in supers)
                {
                    if (candidate.IsSuperNonterminalFor(nts))
                    {
                        result = candidate;
                        count++;
                    }
                }
                // A single qualifying candidate is the answer; zero or several send the search one
                // level higher.
                if (count == 1)
                {
                    break;
                }
                // Drops any candidate found at this level, so an ambiguous level cannot leak into
                // the result if the climb finds nothing better.
                result = null;
                var otherSet = new HashSet<Nonterminal>();
                foreach (Nonterminal candidate in supers)
                {
                    foreach (Nonterminal sup in candidate.GetSuperNonterminals())
                    {
                        otherSet.Add(sup);
                    }
                }
                // The next level is the union of the supers of all current candidates, so
                // ancestors reached along several paths are tested once.
                supers = otherSet;
            }

            return result;
        }

        /// <summary>
        /// True only when this nonterminal is a super of, or the same as, every element; an empty
        /// array gives true.
        /// </summary>
        private bool IsSuperNonterminalFor(Nonterminal[] all)
        {
            for (int i = 0; i < all.Length; i++)
            {
                Nonterminal cur = all[i];
                if (!IsSuperNonterminalFor(cur))
                {
                    return false;
                }
            }

            return true;
        }

        public static Nonterminal FindCommonSuperNonterminal(Nonterminal first, Nonterminal second)
        {
            return FindCommonSuperNonterminal(new[]
            {
                first,
                second
            });
        }

        /// <summary>
        /// Builds the map once: parameters first, then labels. A label whose name is new adds its
        /// type; a label matching an existing entry with an equal type changes nothing; a
        /// conflicting type replaces the entry with the source root type. Example: labels x:T and
        /// x:U give x mapped to SOURCE_ROOT_TYPE.
        /// </summary>
        public Dictionary<string, INamedValueType> GetNameToTypeMap()
        {
            if (myCachedNameToTypeMap != null)
            {
                return myCachedNameToTypeMap;
            }
            myCachedNameToTypeMap = new Dictionary<string, INamedValueType>();
            for (int i = 0; i < myParameters.Length; i++)
            {
                NonterminalParameter parameter = myParameters[i];
                // Dictionary.Add throws if two parameters share a name.
                myCachedNameToTypeMap.Add(parameter.getName(), parameter.getType());
            }

            List<Label> labels = GetLabels();
            for (int i = 0; i < labels.Count; i++)
            {
                Label label = labels[i];
                String name = label.getName();
                INamedValueType oldType;
                if (!myCachedNameToTypeMap.TryGetValue(name, out oldType))
                {
                    myCachedNameToTypeMap.Add(name, label.getType());
                    continue;
                }
                // Equal types leave the earlier entry, including a parameter's type, in place.
                if (oldType.Equals(label.getType()))
                {
                    continue;
                }
                var unknownType = NamedValueTypeConsts.SOURCE_ROOT_TYPE;
                myCachedNameToTypeMap[name] = unknownType;
            }

            return myCachedNameToTypeMap;
        }

        /// <summary>
        /// Role info and role lists can be cached only when no role parameters are set; a null
        /// array also allows caching.
        /// </summary>
        private bool CanCacheRoleInfo()
        {
            return RoleParameters == null || RoleParameters.Length == 0;
        }

        /// <summary>
        /// Computes role info from the rule on every call until a cached value exists; with role
        /// parameters the result is returned without storing it.
        /// </summary>
        private RoleInfo GetRoleInfo()
        {
            if (myCachedRoleInfo == null)
            {
                RoleInfo result = myRule.calcRoleInfo();
                if (CanCacheRoleInfo())
                {
                    myCachedRoleInfo = result;
                    return myCachedRoleInfo;
                }
                return result;
            }
            return myCachedRoleInfo;
        }

        /// <summary>
        /// Collects roles from the rule; when caching is allowed, a copy is stored so the cache is
        /// not the same list object returned on this first call.
        /// </summary>
        private List<Role> GetRoles()
        {
            if (myCachedRoleList == null)
            {
                List<Role> roles = new List<Role>();
                myRule.roles(roles);
                if (CanCacheRoleInfo())
                {
                    myCachedRoleList = new List<Role>();
                    foreach (Role role in roles)
                    {
                        myCachedRoleList.Add(role);
                    }
                    return myCachedRoleList;
                }
                return roles;
            }
            return myCachedRoleList;
        }

        /// <summary>
        /// Builds generation info once. A non-interface adds a getter per role to a fresh info and
        /// joins it into its existing info. An interface computes the info of every extending
        /// nonterminal recursively and replaces its own info with the common part of them.
        /// </summary>
        private GenerationInformation CalcGenerationInfo()
        {
            if (myGenerationInfoBuilt)
            {
                return GenerationInfo;
            }

            // The extending rules are needed only by the interface branch below.
            var rules = new List<NonterminalRule>();
            getExtendingNonterminalRules(myRule, rules);

            if (!IsInterface)
            {
                var info = new GenerationInformation(this);
                List<Role> roles = GetRoles();
                info.AddRoles(roles);
                // Joining keeps whatever was already in GenerationInfo, for example advanced
                // getters added before this call.
                GenerationInfo.JoinWith(info);
            }
            else
            {
                var newInfo = new GenerationInformation[rules.Count];
                for (int i = 0; i < rules.Count; i++)
                {
                    NonterminalRule rule = rules[i];
                    newInfo[i] = rule.GetNonterminal().CalcGenerationInfo();
                }
                // Replaces the info object itself, so references to the old info held elsewhere no
                // longer reflect this nonterminal.
                GenerationInfo = FindCommonInfo(this, newInfo);
            }
            // Marked after either branch, including for an interface with no extenders, whose
            // common info is computed from an empty array.
            myGenerationInfoBuilt = true;
            return GenerationInfo;
        }

        private List<Label> GetLabels()
        {
            if (myCachedLabels == null)
            {
                myCachedLabels = CalculateLabels();
            }
            return myCachedLabels;
        }

        /// <summary>
        /// Fills the label cache from the current rule tree; later GetLabels calls return these
        /// labels even if the rule is changed afterwards.
        /// </summary>
        public void PrepareToTransform()
        {
            GetLabels();
        }

        /// <summary>
        /// A non-interface returns its rule's labels. An interface returns the union of the label
        /// sets of all its extending nonterminals, each read through their own cache; with no
        /// extenders the result is empty.
        /// </summary>
        private List<Label> CalculateLabels()
        {
            List<Label> result = new List<Label>();
            if (!myIsInterface)
            {
                myRule.labels(result);
            }
            else
            {
                HashSet<Label> allLabels = null;
                List<NonterminalRule> rules = new List<NonterminalRule>();
                getExtendingNonterminalRules(myRule, rules);

                for (int i = 0; i < rules.Count; i++)
                {
                    NonterminalRule rule = rules[i];
                    List<Label> labels = rule.GetNonterminal().GetLabels();
                    HashSet<Label> currentSet = new HashSet<Label>(labels);
                    if (allLabels == null)
                    {
                        allLabels = currentSet;
                    }
                    else
                    {
                        // Adds to the set built from the first extender, so labels shared by
                        // several extenders appear once.
                        allLabels.AddRange(currentSet);
                    }
                }
                if (allLabels != null)
                {
                    result.AddRange(allLabels);
                }
            }

            return result;
        }

        /// <summary>
        /// With reflection disabled, a role is public when its uppercased constant name starts with
        /// the configured public prefix; otherwise the decision is delegated to
        /// GeneratedNames.IsPublicRole.
        /// </summary>
        private bool IsPublicChildRole(string childRole)
        {
            if (Grammar.Options.DisableReflection)
            {
                return childRole.ToUpper().StartsWith(Grammar.Options.PublicChildRolePrefix);
            }
            return GeneratedNames.IsPublicRole(childRole);
        }

        /// <summary>
        /// Fills one template context with package names, flags, role constants, cache fields, the
        /// child-role method, getters, visitor data and toTreeNode overloads, then expands
        /// "Nonterminal.PsiStub". GenerationInfo should already hold the stub's methods, since
        /// getters and cached advanced getters are read from it.
        /// </summary>
        public void GeneratePsiStub(CodeWriter printer)
        {
            GrammarOptions options = Grammar.Options;
            VelocityContext context = new MyVelocityContext();
            context.Put("stubpackage", options.PsiStubsPackageName);
            context.Put("parserpackage", options.ParserPackage);
            context.Put("interfacepackage", options.PsiInterfacePackageName);
            context.Put("visitorClassName", options.VisitorClassName);
            context.Put("visitsuffix", options.VisitorMethodSuffixName);

            bool isabstract = !myIsFakeStub && (!GetSourcePsiInterfaceName().Equals(GetSourcePsiInterfaceName()) || IsCustomImpl);

            string sup = GetStubBase();
            context.Put("abstract", isabstract ? "yes" : "no");
            context.Put("name", GetPsiStubName());
            context.Put("super", sup);
            string implist;
            // A real stub implements the fully qualified source interface, plus the semantic
            // interface when one exists and hierarchies are kept separate; a fake stub implements
            // only the source interface from the interface package.
            if (!myIsFakeStub)
            {
                implist = GetFqSourcePsiInterfaceName();
                if (HasSemanticInterface() && Grammar.Options.SeparateHierarchies)
                {
                    implist = implist + ", " + GetFqSemanticPsiInterfaceName();
                }
            }
            else
            {
                implist = Grammar.Options.PsiInterfacePackageName + "." + GetSourcePsiInterfaceName();
            }
            context.Put("semantic", HasSemanticInterface() ? "yes" : "no");
            if (implist != null)
            {
                context.Put("implist", implist);
            }
            context.Put("custom", IsCustomImpl ? "yes" : "no");
            context.Put("fakestub", myIsFakeStub ? "yes" : "no");
            context.Put("eltypeiface", options.ElementTypeInterfaceName);
            context.Put("eltype", GetElementType());
            context.Put("generateToString", IsCustomToString ? "no" : "yes");
            context.Put("generateConstructor", IsCustomConstructor ? "no" : "yes");
            context.Put("suppressVisitor", Grammar.Options.SuppressVisitor ? "yes" : "no");
            var constlist = new List<String>();
            List<Role> roles = GetRoles();
            var roleNames = new HashSet<string>();
            // Emits one constant per distinct role constant name; repeats are skipped. Public
            // roles reuse the shared role class's member; others are numbered after LAST using
            // their position in the full role list. Example: non-public roles [FOO, BAR, FOO, BAZ]
            // give FOO= C.LAST + 1, BAR= C.LAST + 2, BAZ= C.LAST + 4.
            for (int i = 0; i < roles.Count; i++)
            {
                string roleConstantName = roles[i].ConstantName;
                if (roleNames.Contains(roleConstantName))
                {
                    continue;
                }

                string expr;
                if (!IsPublicChildRole(roleConstantName))
                {
                    expr = Grammar.Options.PublicChildRoleClass + ".LAST + " + (i + 1);
                }
                else
                {
                    expr = Grammar.Options.PublicChildRoleClass + "." + roleConstantName;
                }
                constlist.Add(roleConstantName + "= " + expr);
                roleNames.Add(roleConstantName);
            }

            var cachedCacheNames = new List<String>();
            var cachedDeclarationsList = new List<String>();
            var cachedResetsList = new List<String>();
            // Cache fields come from two sources: roles carrying the cached parameter and advanced
            // getters in the stub class that report being cached. Both feed the same lists, so
            // generateCache is "yes" if either produced one.
            foreach (Role role in roles)
            {
                if (role.getNamedParameter(Role.CACHED_PARAMETER) != null)
                {
                    Tuple<INamedValueType, bool> getterType = role.getGetterType();
                    String cacheName = role.GetCacheName();
                    addCache(cachedCacheNames, cacheName, cachedDeclarationsList, cachedResetsList, getterType);
                }
            }

            foreach (GeneratedMethod method in GenerationInfo.myStubClass.getMethods())
            {
                var advancedGetter = method as GeneratedAdvancedGetter;
                if (advancedGetter == null)
                {
                    continue;
                }
                if (advancedGetter.IsCached())
                {
                    addCache(cachedCacheNames, advancedGetter.GetCacheName(), cachedDeclarationsList, cachedResetsList, advancedGetter.getReturnType());
                }
            }

            context.Put("generateCache", cachedCacheNames.Any() ? "yes" : "no");
            context.Put("resetCachedFields", cachedResetsList);
            context.Put("cachedFieldDeclarations", cachedDeclarationsList);
            context.Put("constlist", constlist);
            context.Put("getchildrole", GenerateGetChildRole(printer));
            GeneratedClass genClass = GenerationInfo.myStubClass;
            context.Put("fields", genClass.getFields());
            context.Put("getterlist", genClass.generateMethods(printer));
            context.Put("ifacename", GetSemanticPsiInterfaceName());
            context.Put("visitname", GetVisitMethodName());
            context.Put("toTreeNodeList", GenerateSpecificToTreeNodeList(printer, new List<String>()));
            context.Put("namespaceImports", options.NamespaceImports);
            context.Put("acceptModifier", options.AcceptModifier);
            printer.ExpandTemplate("Nonterminal.PsiStub", context);
        }

        /// <summary>
        /// Adds three pieces of text per cached value. For cache name c and return type text T:
        /// declarations "private T c;" and "private volatile bool cValid;", and the reset "cValid =
        /// false; c = default(T);".
        /// </summary>
        private void addCache(List<string> cachedNamesList, string cacheName, List<string> cachedDeclarationsList, List<string> resetCachedFielsList, Tuple<INamedValueType, bool> getterType)
        {
            cachedNamesList.Add(cacheName);
            string returnTypeString = GeneratedMethod.generateReturnType(getterType);
            cachedDeclarationsList.Add(string.Format("private {0} {1};", returnTypeString, cacheName));
            cachedDeclarationsList.Add(string.Format("private volatile bool {0}Valid;", cacheName));
            resetCachedFielsList.Add(string.Format("{0}Valid = false; {1} = default({2});", cacheName, cacheName, returnTypeString));
        }

        /// <summary>
        /// Gathers toTreeNode overloads from this nonterminal and, recursively, from all its
        /// supers, appending to the list passed in, so one stub gets overloads for every semantic
        /// interface along its super chains.
        /// </summary>
        private List<string> GenerateSpecificToTreeNodeList(CodeWriter printer, List<string> result)
        {
            GenerateSpecificToTreeNodeImpl(result, printer);
            Nonterminal[] supers = GetSuperNonterminals();
            for (int i = 0; i < supers.Length; i++)
            {
                Nonterminal superNt = supers[i];
                superNt.GenerateSpecificToTreeNodeList(printer, result);
            }

            return result;
        }

        private void GenerateSpecificToTreeNodeImpl(List<string> result, CodeWriter printer)
        {
            if (HasSemanticInterface())
            {
                VelocityContext context = new VelocityContext();
                context.Put("sourceInterface", GetFqSourcePsiInterfaceName());
                context.Put("semanticInterface", GetFqSemanticPsiInterfaceName());
                string toAdd = printer.ExpandTemplateToString("Nonterminal.ToTreeNode", context);
                // Identical expansions are added once, which removes repeats when two supers share
                // an ancestor.
                if (!result.Contains(toAdd))
                {
                    result.Add(toAdd);
                }
            }
        }

        /// <summary>
        /// Starting from the representing nonterminal, walks up through single supers, skipping
        /// nonterminals marked IsNoInterface. Returns the first one that has an interface, or null
        /// when the chain runs out or reaches a nonterminal with zero or several supers.
        /// </summary>
        private Nonterminal GetInterfaceNonterminal()
        {
            Nonterminal current = GetRepresentingNonterminal();
            for (; current != null; current = current.GetSuperNonterminal())
            {
                if (current.IsNoInterface)
                {
                    continue;
                }
                break;
            }
            return current;
        }

        /// <summary>
        /// Auxiliaries use their target's name. When no interface nonterminal is found the PSI
        /// element class name is used. Otherwise the name is the classes prefix, source prefix, the
        /// interface nonterminal's name with its first letter uppercased, and the source suffix,
        /// then decorated.
        /// </summary>
        public string GetSourcePsiInterfaceName()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetSourcePsiInterfaceName();
            }
            Nonterminal current = GetInterfaceNonterminal();
            if (current == null)
            {
                return EnvironmentNames.PsiElementClassFQName;
            }
            String baseName = EnvironmentNames.PSIClassesPrefix + EnvironmentNames.SourceInterfaceNamePrefix + current.Name.FirstUpper() + EnvironmentNames.SourceInterfaceNameSuffix;

            return EnvironmentNames.DecorateInterfaceName(baseName);
        }

        private string GetSemanticPsiInterfaceName()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetSemanticPsiInterfaceName();
            }
            Nonterminal current = GetInterfaceNonterminal();

            if (current == null)
            {
                return EnvironmentNames.SemanticPsiElementClassFqName;
            }
            return EnvironmentNames.DecorateInterfaceName(EnvironmentNames.PSIClassesPrefix + Name.FirstUpper());
        }

        /// <summary>
        /// Abstract nonterminals return InterfaceName exactly as configured; others qualify the
        /// source interface name with the custom interface package or the regular interface
        /// package.
        /// </summary>
        public string GetFqSourcePsiInterfaceName()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetFqSourcePsiInterfaceName();
            }
            if (IsAbstract)
            {
                return InterfaceName;
            }

            return IsCustomInterface ? (Grammar.Options.CustomInterfacePackage + "." + GetSourcePsiInterfaceName()) : (Grammar.Options.PsiInterfacePackageName + "." + GetSourcePsiInterfaceName());
        }

        public string GetFqNonCustomSemanticPsiInterfaceName()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetFqNonCustomSemanticPsiInterfaceName();
            }

            return IsCustomInterface ? (Grammar.Options.CustomInterfacePackage + "." + GetSemanticPsiInterfaceName()) : (Grammar.Options.PsiInterfacePackageName + "." + GetSemanticPsiInterfaceName());
        }

        private string GetFqSemanticPsiInterfaceName()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetFqSemanticPsiInterfaceName();
            }
            return IsCustomInterface ? (Grammar.Options.CustomInterfacePackage + "." + GetSemanticPsiInterfaceStubName()) : (Grammar.Options.PsiInterfacePackageName + "." + GetSemanticPsiInterfaceStubName());
        }

        public string GetSemanticPsiInterfaceStubName()
        {
            return GetSemanticPsiInterfaceName();
        }

        /// <summary>
        /// Custom implementations get the name plus "Stub", so the generated class can be extended
        /// by a hand-written class with the plain name.
        /// </summary>
        public string GetPsiStubName()
        {
            string rawName;
            if (IsCustomImpl)
            {
                rawName = GetSemanticPsiInterfaceName() + "Stub";
            }
            else
            {
                rawName = GetSemanticPsiInterfaceName();
            }

            return EnvironmentNames.UndecorateInterfaceName(rawName);
        }

        public string GetPsiNavigatorName()
        {
            return EnvironmentNames.UndecorateInterfaceName(GetSemanticPsiInterfaceName() + "Navigator");
        }

        public string GetPsiCustomImplName()
        {
            return EnvironmentNames.UndecorateInterfaceName(GetSemanticPsiInterfaceName() + EnvironmentNames.CustomImplSuffix);
        }

        private string GetFqPsiCustomImplName()
        {
            return Grammar.Options.CustomImplPackage + "." + GetPsiCustomImplName();
        }

        /// <summary>
        /// Uppercases only the first character, for example "fooBar" gives "FooBar"; an empty name
        /// makes the indexer throw.
        /// </summary>
        private string GetVisitMethodName()
        {
            return char.ToUpper(Name[0]) + Name.Substring(1);
        }

        /// <summary>
        /// Auxiliaries use their target's element type. Otherwise the prefix is joined with the
        /// capitalized name, and abstract nonterminals get a leading underscore. Example: prefix P
        /// and name "fooBar" give "PFOO_BAR", or "_PFOO_BAR" when abstract.
        /// </summary>
        public override string GetElementType()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetElementType();
            }

            string name = Name;
            string elementType = Grammar.Options.ElementTypePrefix + CapitalizeName(name);
            return IsAbstract ? "_" + elementType : elementType;
        }

        /// <summary>
        /// Uppercases each character and puts an underscore before every character that was already
        /// uppercase. Example: "fooBar" gives "FOO_BAR"; a leading capital also gets one, so "Foo"
        /// gives "_FOO".
        /// </summary>
        private static string CapitalizeName(string name)
        {
            var result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (char.IsUpper(ch))
                {
                    result.Append('_');
                }
                result.Append(char.ToUpper(ch));
            }
            return result.ToString();
        }

        /// <summary>
        /// Semantic declarations produce no parser code. A multilevel parser generator, when set,
        /// replaces the normal generator completely.
        /// </summary>
        public string GenerateParser(IGeneratorHelper helper, CodeWriter printer)
        {
            if (IsSemanticDeclaration)
            {
                return "";
            }
            if (MultilevelParserGenerator == null)
            {
                return GenerateParserFunction(myParserBodyGenerator, myIsInterface, helper, printer);
            }
            return MultilevelParserGenerator.generateParsers(helper, printer);
        }

        public string GenerateElementCreation(CodeWriter printer)
        {
            VelocityContext context = new VelocityContext();
            context.Put("stubpackage", Grammar.Options.PsiStubsPackageName);
            context.Put("typeiface", Grammar.Options.ElementTypeInterfaceName);
            context.Put("eltype", GetElementType());
            return printer.ExpandTemplateToString("Nonterminal.ElementCreation", context);
        }

        /// <summary>
        /// Returns an empty string unless error handling is enabled. The follow set check is
        /// generated with its flag set only for nonterminals that are not parsing contexts.
        /// </summary>
        public string generateErrorHandler(IGeneratorHelper helper, CodeWriter printer)
        {
            if (!ErrorHandling)
            {
                return "";
            }
            VelocityContext context = new VelocityContext();
            context.Put("name", GetErrorHandlingFunctionName());

            TerminalSet follow = Grammar.Follow(this);
            HashSet<TerminalOccurence> terms = follow.TerminalOccurences;
            context.Put("gettokentype", helper.GenerateGetTokenType(printer));
            context.Put("followcheck", helper.GenerateNotInFollowCheck(terms, printer, !IsParsingContext));
            context.Put("skip", helper.GenerateSkip(printer));
            return printer.ExpandTemplateToString("Nonterminal.ErrorHandler", context);
        }

        public void GeneratePsiNavigator(CodeWriter printer)
        {
            GeneratePsiNavigator(printer, nonterminal => nonterminal.GenerationInfo.myNavigatorClass, GetPsiNavigatorName());
        }

        public void GeneratePsiNodeNavigator(CodeWriter printer)
        {
            GeneratePsiNavigator(printer, nonterminal => nonterminal.GenerationInfo.myNodeNavigatorClass, GetPsiNodeNavigatorName());
        }

        /// <summary>
        /// Non-interfaces render their own navigator methods. An interface emits one dispatch
        /// method per navigation method, listing calls to the navigators of each extender that has
        /// a method of the same name.
        /// </summary>
        private void GeneratePsiNavigator(CodeWriter printer, Func<Nonterminal, GeneratedClass> getter, String psiNavigatorName)
        {
            VelocityContext context = new VelocityContext();
            context.Put("custom", IsCustomNavigator ? "yes" : "no");
            context.Put("name", psiNavigatorName);
            context.Put("interfacepackage", Grammar.Options.PsiInterfacePackageName);
            context.Put("visitorClassName", Grammar.Options.VisitorClassName);
            context.Put("visitsuffix", Grammar.Options.VisitorMethodSuffixName);
            context.Put("stubpackage", Grammar.Options.PsiStubsPackageName);
            if (myIsInterface)
            {
                var methods = new List<String>();
                foreach (GeneratedNavigationMethod local in getter(this).getMethods())
                {
                    String name = local.getName();
                    bool multiple = local.isMultiple();
                    VelocityContext mContext = new VelocityContext();
                    mContext.Put("name", name);
                    mContext.Put("returntype", local.getReturnType().Item1.GetGeneratedText());
                    mContext.Put("paramtype", local.getParameterType().GetGeneratedText());
                    var calls = new List<SubtypeNavigatorCall>();
                    foreach (Nonterminal nt in GetExtendingNonterminals())
                    {
                        GeneratedMethod method = getter(nt).GetMethod(name);
                        if (method == null)
                        {
                            continue;
                        }
                        // Each call records whether the extender's method is multiple, which
                        // navigator to call (the semantic navigator for semantic methods, the node
                        // navigator otherwise) and the return type text.
                        calls.Add(new SubtypeNavigatorCall(method.isMultiple(), method.isSemantic() ? nt.GetPsiNavigatorName() : nt.GetPsiNodeNavigatorName(), method.getReturnType().Item1.GetGeneratedText()));
                    }
                    mContext.Put("subtypeCalls", calls);

                    // The plural template is chosen by the interface's own method, not by the
                    // extenders' methods.
                    String templateName = multiple ? "NavigationMethod.Interface.Plural" : "NavigationMethod.Interface";
                    methods.Add(printer.ExpandTemplateToString(templateName, mContext));
                }
                context.Put("methods", methods);
            }
            else
            {
                context.Put("methods", getter(this).generateMethods(printer));
            }

            printer.ExpandTemplate("Navigator", context);
        }

        /// <summary>
        /// Builds the body of the child-role lookup. Abstract nonterminals throw, and a nonterminal
        /// without roles gets an empty string. Every symbol whose role is determined becomes
        /// "element type, role" clauses; a symbol that maps to several roles sets the general flag,
        /// so the template also falls back on the rule's own child-role code.
        /// </summary>
        [NotNull]
        public string GenerateGetChildRole(CodeWriter printer)
        {
            if (IsAbstract)
            {
                throw new Exception("Nonterminal.generateGetChildRole: abstract " + Name);
            }
            List<Role> roles = GetRoles();
            if (!roles.Any())
            {
                return "";
            }
            bool general = false;
            var clauses = new List<string>();

            foreach (Symbol symbol in GetAllSymbolsInChildRoles())
            {
                if (!IsSymbolDeterminesChildRole(symbol))
                {
                    general = true;
                    continue;
                }
                // The symbol came from the role map's keys, so its role set has at least one
                // entry, and determined means one role in total.
                string resultRole = GetChildRolesBySymbol(symbol).First();
                var nt = symbol as Nonterminal;
                if (nt != null)
                {
                    // A nonterminal symbol is expanded to all its non-interface descendants, each
                    // getting the same role, because only those leaves have element types of their
                    // own.
                    var leaves = new HashSet<Symbol>();
                    nt.GetAllExtendingLeaves(leaves);
                    var descendantLeaves = new List<String>();
                    foreach (Symbol leaf in leaves)
                    {
                        descendantLeaves.Add(leaf.GetQualifiedElementType());
                    }
                    for (int j = 0; j < Enumerable.Count(descendantLeaves); j++)
                    {
                        clauses.Add(descendantLeaves[j] + ", " + resultRole);
                    }
                }
                else
                {
                    clauses.Add(symbol.GetQualifiedElementType() + ", " + resultRole);
                }
            }

            VelocityContext context = new VelocityContext();
            context.Put("determined", clauses.Count > 0 ? "yes" : "no");
            context.Put("roles", clauses);
            context.Put("general", general ? "yes" : "no");
            context.Put("type", EnvironmentNames.TreeElementClassFQName);
            context.Put("lookahead", Rule.generatePsiLookaheadNullCheck(printer));
            context.Put("rule", myRule.generateGetChildRole(printer));
            return printer.ExpandTemplateToString("Nonterminal.GetChildRole", context);
        }

        /// <summary>
        /// Produces the test for whether a child belongs to the given role. A custom element type
        /// set is tested as a set. An interface checks the lookahead against all its leaf
        /// nonterminals. Public or abstract nonterminals use the base Symbol check. A private,
        /// non-abstract nonterminal inlines its rule's child-role code.
        /// </summary>
        public override string GenerateGetChildRole(string role, CodeWriter printer)
        {
            if (CustomElementTypeSet != null)
            {
                VelocityContext context = new VelocityContext();
                context.Put("typeset", CustomElementTypeSet);
                context.Put("rolecheck", GenerateRoleCheck(role, printer));
                return printer.ExpandTemplateToString("Nonterminal.GetChildRole.CustomElementTypeSet", context);
            }
            if (myIsInterface)
            {
                var set = new HashSet<Symbol>();
                GetAllExtendingLeaves(set);
                return GenerateGetChildRoleLookaheadCheck(Grammar, set, role, printer);
            }
            if (!IsPrivate || IsAbstract)
            {
                return base.GenerateGetChildRole(role, printer);
            }
            return myRule.generateGetChildRole(printer);
        }

        /// <summary>
        /// Walks up single-super chains until it finds a nonterminal with a semantic interface.
        /// Returns null when a nonterminal without supers is reached, and throws when one with
        /// several supers is reached first.
        /// </summary>
        public Nonterminal GetSemanticSuperNonterminal()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetSemanticSuperNonterminal();
            }
            Nonterminal nt = this;
            while (nt != null && !nt.HasSemanticInterface())
            {
                Nonterminal[] supers = nt.GetSuperNonterminals();
                if (supers.Length == 1)
                {
                    nt = supers[0];
                }
                else
                {
                    if (supers.Length > 1)
                    {
                        throw new Exception("getSemanticSuperNonterminal:" + Name);
                    }
                    nt = null;
                }
            }

            return nt;
        }

        /// <summary>
        /// Supers are the interfaces whose extender list contains this exact instance. Every
        /// nonterminal in the grammar is scanned once per computation, and an interface that lists
        /// this one twice is added twice.
        /// </summary>
        private void CalcSuperNonterminals()
        {
            if (mySuperNonterminals == null)
            {
                var supers = new List<Nonterminal>();

                foreach (Nonterminal nt in Grammar.GetNonterminals())
                {
                    Nonterminal[] exts = nt.GetExtendingNonterminals();
                    for (int i = 0; exts != null && i < exts.Length; i++)
                    {
                        Nonterminal ext = exts[i];
                        if (ext == this)
                        {
                            supers.Add(nt);
                        }
                    }
                }
                mySuperNonterminals = supers.ToArray();
            }
        }

        /// <summary>
        /// Gives the super only when there is exactly one; zero or several give null, which the
        /// naming and stub-base walks treat as the top.
        /// </summary>
        private Nonterminal GetSuperNonterminal()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetSuperNonterminal();
            }
            CalcSuperNonterminals();
            return mySuperNonterminals.Length == 1 ? mySuperNonterminals[0] : null;
        }

        private Nonterminal[] GetSuperNonterminals()
        {
            if (ResultNonterminal != null)
            {
                return ResultNonterminal.GetSuperNonterminals();
            }

            CalcSuperNonterminals();
            return mySuperNonterminals;
        }

        public bool IsSuperNonterminalFor(Nonterminal other)
        {
            Nonterminal thisRepresenting = GetRepresentingNonterminal();
            Nonterminal otherRepresenting = other.GetRepresentingNonterminal();
            if (thisRepresenting.Equals(otherRepresenting))
            {
                return true;
            }
            Nonterminal[] supersOther = otherRepresenting.GetSuperNonterminals();
            for (int i = 0; i < supersOther.Length; i++)
            {
                Nonterminal superOther = supersOther[i];
                if (thisRepresenting.IsSuperNonterminalFor(superOther))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Expands the given visitor template; supervisit names the visit method of the single
        /// super, or is empty when there are zero or several supers.
        /// </summary>
        public string GenerateVisit(CodeWriter writer, string template)
        {
            VelocityContext context = new MyVelocityContext();
            Nonterminal parent = GetSuperNonterminal();
            context.Put("name", Name);
            context.Put("type", GetFqSourcePsiInterfaceName());
            context.Put("visit", GetVisitMethodName());
            context.Put("customvisit", CustomVisit ?? "");
            context.Put("supervisit", parent != null ? parent.GetVisitMethodName() : "");
            context.Put("visitsuffix", Grammar.Options.VisitorMethodSuffixName);

            return writer.ExpandTemplateToString(template, context);
        }

        public string GenerateSemanticVisit(CodeWriter writer)
        {
            VelocityContext context = new MyVelocityContext();
            context.Put("name", Name);
            context.Put("type", GetFqNonCustomSemanticPsiInterfaceName());
            context.Put("visit", GetVisitMethodName());
            return writer.ExpandTemplateToString("Nonterminal.Visit", context);
        }

        /// <summary>
        /// Same context as GenerateSemanticVisit but expanded with the parametrized visit template.
        /// </summary>
        public string GenerateParametrizedSemanticVisit(CodeWriter writer)
        {
            VelocityContext context = new MyVelocityContext();
            context.Put("name", Name);
            context.Put("type", GetFqNonCustomSemanticPsiInterfaceName());
            context.Put("visit", GetVisitMethodName());
            return writer.ExpandTemplateToString("Nonterminal.ParametrizedVisit", context);

        }

        private string getParseFunctionReturnType()
        {
            return EnvironmentNames.TreeElementClassFQName;
        }

        public override string GetTypeInterfaceName()
        {
            return Grammar.Options.ElementTypeInterfaceName;
        }

        /// <summary>
        /// An explicit StubBase wins. Without a single super the configured base class is used. A
        /// super with a custom implementation supplies its custom implementation class name;
        /// otherwise the lookup continues recursively up the super chain.
        /// </summary>
        private string GetStubBase()
        {
            if (StubBase != null)
            {
                return StubBase;
            }
            Nonterminal _super = GetSuperNonterminal();
            if (_super == null)
            {
                return Grammar.Options.StubBaseClassName;
            }
            if (_super.IsCustomImpl)
            {
                return _super.GetFqPsiCustomImplName();
            }
            return _super.GetStubBase();
        }

        public string GetParserFunctionName()
        {
            return "parse" + CapitalizeNtName(this);
        }

        private string GetErrorHandlingFunctionName()
        {
            return "handleErrorIn" + CapitalizeNtName(this);
        }

        /// <summary>
        /// Uppercases the first character, so "expr" gives "parseExpr" and "handleErrorInExpr".
        /// </summary>
        private static string CapitalizeNtName(Nonterminal nt)
        {
            return char.ToUpper(nt.Name[0]) + nt.Name.Substring(1);
        }

        /// <summary>
        /// Private nonterminals return void, others a tree element. For private nonterminals every
        /// parameter text starts with ", "; otherwise all but the first do. Example: parameters int
        /// a and string b give "int a" and ", string b" when public, and ", int a" and ", string b"
        /// when private.
        /// </summary>
        private string GenerateParserFunctionHeader(bool isAbstract, bool mustOverride, string parseFunctionName, CodeWriter printer)
        {
            String funcType = IsPrivate ? "void" : getParseFunctionReturnType();
            VelocityContext context = new VelocityContext();
            context.Put("context", IsParsingContext ? GetParsingContextName() : "");
            context.Put("abstract", isAbstract ? "yes" : "");
            context.Put("returntype", funcType);
            context.Put("name", parseFunctionName);
            context.Put("private", IsPrivate ? "yes" : "");
            context.Put("protected", mustOverride ? "yes" : "");
            var paramlist = new List<String>();
            for (int i = 0; i < myParameters.Length; i++)
            {
                NonterminalParameter param = myParameters[i];
                var func = new StringBuilder();
                if (IsPrivate || i > 0)
                {
                    func.Append(", ");
                }
                func.Append(param.getTypeText());
                func.Append(" ");
                func.Append(param.getName());
                paramlist.Add(func.ToString());
            }
            context.Put("paramlist", paramlist);
            return printer.ExpandTemplateToString("Nonterminal.ParserFunctionHeader", context);
        }
        private string GenerateParserFunctionHeader(IParserBodyGenerator parserBodyGenerator, CodeWriter printer)
        {
            return GenerateParserFunctionHeader(IsAbstract || IsCustomParseFunction || IsNoInternalParseFunction, false, parserBodyGenerator.GetParsingFunctionName(), printer);
        }

        /// <summary>
        /// Abstract and no-internal nonterminals get only a declaration ending in ";". A custom
        /// parse function keeps its declaration and adds a protected "Internal" header whose body
        /// is generated here. The rest of the context carries labels, the rule's body,
        /// error-handling follow checks, phantoms and result-hanging code.
        /// </summary>
        public string GenerateParserFunction(IParserBodyGenerator parserBodyGenerator, bool generateInterfaceParser, IGeneratorHelper helper, CodeWriter printer)
        {
            String funcProtoType = GenerateParserFunctionHeader(parserBodyGenerator, printer);
            
            if (IsAbstract || IsNoInternalParseFunction)
            {
                return funcProtoType + ";";
            }

            if (IsCustomParseFunction)
            {
                funcProtoType = funcProtoType + ";\n" + GenerateParserFunctionHeader(false, true, GetParserFunctionName() + "Internal", printer);
            }
            
            VelocityContext context = new VelocityContext();
            context.Put("context", IsParsingContext ? GetParsingContextName() : "");
            context.Put("header", funcProtoType);
            context.Put("ifaceparser", generateInterfaceParser ? "yes" : "no");
            context.Put("private", IsPrivate ? "yes" : "no");
            context.Put("errhandling", ErrorHandling ? "yes" : "no");
            var labels = new List<Label>();
            var declaredLables = new List<String>();
            myRule.labels(labels);
            var labelNames = new HashSet<Label>();
            // Labels are declared once each, compared with Label equality, in the order they first
            // appear in the rule.
            for (int i = 0; i < Enumerable.Count(labels); i++)
            {
                Label label = labels[i];
                if (!labelNames.Contains(label))
                {
                    declaredLables.Add(label.ToString());
                    labelNames.Add(label);
                }
            }
            context.Put("labels", declaredLables);
            context.Put("parserbody", parserBodyGenerator.GenerateParserBody(helper, printer));
            if (ErrorHandling)
            {
                TerminalSet follow = Grammar.Follow(this);
                HashSet<TerminalOccurence> terms = follow.TerminalOccurences;
                context.Put("gettokentype", helper.GenerateGetTokenType(printer));
                context.Put("followcheck", helper.GenerateNotInFollowCheck(terms, printer, false));
                context.Put("followfail", helper.GenerateFollowsFailure(follow.GetTerminals(), printer));
            }
            
            // Phantom declarations are emitted only when the first phantom is declared locally;
            // the list then keeps just the locally declared ones, in rule order.
            string[] phantoms = myRule.getPhantoms();
            HashSet<String> locallyDeclared = GetDeclaredLabels();
            if (phantoms.Length > 0)
            {
                string first = phantoms[0];
                if (locallyDeclared.Contains(first))
                {
                    context.Put("phantoms", "yes");
                    context.Put("firstphantom", first);
                    var list = new List<String>();
                    for (int i = 0; i < phantoms.Length; i++)
                    {
                        String phantom = phantoms[i];
                        if (locallyDeclared.Contains(phantom))
                        {
                            list.Add(phantom);
                        }
                    }
                    context.Put("phantomlist", list);
                }
            }

            // Public non-interface parsers always get the result-hanging code; private parsers get
            // it only with error handling; interface parsers never get it.
            if (!IsPrivate && !generateInterfaceParser)
            {
                context.Put("errhanging", generateErrorParsingResultHanging(printer));
            }
            else if (IsPrivate && ErrorHandling)
            {
                context.Put("errhanging", generateErrorParsingResultHanging(printer));
            }
            if (ErrorHandling)
            {
                context.Put("errhandler", GetErrorHandlingFunctionName());
            }
            return printer.ExpandTemplateToString("Nonterminal.ParserFunctionBody", context);
        }

        private string generateErrorParsingResultHanging(CodeWriter printer)
        {
            return printer.ExpandTemplateToString("Nonterminal.ErrorResultHanging", null);
        }

        /// <summary>
        /// Collects the non-interface nonterminals reachable through extender lists; a
        /// non-interface adds only itself. Result order follows the extender order, and nesting is
        /// followed recursively.
        /// </summary>
        public void GetAllExtendingLeaves(ICollection<Symbol> result)
        {
            if (!myIsInterface)
            {
                result.Add(this);
                return;
            }
            Nonterminal[] exts = GetExtendingNonterminals();
            for (int i = 0; i < exts.Length; i++)
            {
                Nonterminal nt = exts[i];
                nt.GetAllExtendingLeaves(result);
            }
        }

        public override string GetErrorMessageText(CodeWriter writer)
        {
            VelocityContext context = new VelocityContext();
            context.Put("name", Name);
            context.Put("eltype", GetElementType());
            context.Put("stubpackage", Grammar.Options.CustomImplPackage);
            context.Put("parserMessages", Grammar.Options.ParserMessagesClass);
            return writer.ExpandTemplateToString("Nonterminal.ErrorMessageText", context);
        }

        public override INamedValueType CreateTypeFromSymbol(Role role)
        {
            return NonterminalNamedValueType.createTypeForSymbol(this, role);
        }

        /// <summary>
        /// Only concrete interfaces get a bitset. Leaves are sorted before their element types are
        /// listed, so the emitted order does not depend on extender order; each leaf is a
        /// Nonterminal because GetAllExtendingLeaves only adds those.
        /// </summary>
        public string GenerateBitset(CodeWriter printer)
        {
            if (!myIsInterface || IsAbstract)
            {
                return "";
            }
            VelocityContext context = new VelocityContext();
            context.Put("eltype", GetElementType());
            context.Put("eltypeinterface", Grammar.Options.GetElementTypeInterfaceFqName());

            var leaves = new List<Symbol>();
            var types = new List<String>();
            GetAllExtendingLeaves(leaves);
            leaves.Sort((a, b) => a.CompareTo(b));
            for (int i = 0; i < Enumerable.Count(leaves); i++)
            {
                Nonterminal nt = (Nonterminal)leaves[i];
                types.Add(nt.GetElementType());
            }

            context.Put("leaftypes", types);
            return printer.ExpandTemplateToString("Nonterminal.Bitset", context);
        }

        /// <summary>
        /// For each role pointing to a nonterminal, unifies the types of entries that are equal as
        /// Role keys, then emits an element creator for each role whose create-element code is not
        /// null. Array roles lose a trailing "s" in the child name, so "Items" becomes "Item".
        /// </summary>
        public List<string> GenerateParentCreators(CodeWriter writer)
        {
            var result = new List<String>();
            List<Role> roles = GetRoles();
            var roleTypes = new Dictionary<Role, INamedValueType>();
            for (int i = 0; i < Enumerable.Count(roles); i++)
            {
                INamedValueType type;
                Role role = roles[i];
                if (role.getNonterminal() == null)
                {
                    continue;
                }
                INamedValueType newType = role.getNonterminal().CreateTypeFromSymbol(null);
                if (roleTypes.TryGetValue(role, out type) && type != null)
                {
                    type = type.UnifyType(newType);
                }
                else
                {
                    type = newType;
                }
                roleTypes[role] = type;
            }
            
            foreach (KeyValuePair<Role, INamedValueType> entry in roleTypes)
            {
                Role role = entry.Key;
                INamedValueType type = entry.Value;
                string writeElement = Rule.generateCreateElementWithRole(writer, role, new TraversalContext(false));
                if (writeElement == null)
                {
                    continue;
                }
                string roleName = role.GetterName;
                if (roleName != null && IsRoleArray(role) && roleName.EndsWith("s"))
                {
                    roleName = roleName.Substring(0, roleName.Length - 1);
                }
                var context = new VelocityContext();
                context.Put("parent", CapitalizeNtName(this));
                context.Put("eltype", GetElementType());
                context.Put("child", roleName);
                context.Put("parenttype", CreateTypeFromSymbol(null).GetGeneratedText());
                context.Put("childtype", type.GetGeneratedText());
                context.Put("stubpackage", Grammar.Options.PsiStubsPackageName);
                context.Put("body", writeElement);
                result.Add(writer.ExpandTemplateToString("ElementCreation", context));
            }
            return result;
        }

        /// <summary>
        /// Emits test code for each public plain getter and each non-hidden advanced getter. The
        /// expected type is the source interface of the returned nonterminal, or the short
        /// generated type name for other return types, and multiple results use the plural
        /// template.
        /// </summary>
        private void GenerateInterfaceTest(CodeWriter writer, GeneratedInterface iface, List<String> list)
        {
            foreach (GeneratedMethod method in iface.GetMethods())
            {
                if (method.isInternal())
                {
                    continue;
                }
                if (!(method is GeneratedGetter) && !(method is GeneratedAdvancedGetter)
                    || method is GeneratedAdvancedGetter && ((GeneratedAdvancedGetter) method).IsHidden())
                {
                    continue;
                }
                INamedValueType returnType = method.getReturnType().Item1;
                bool mult = method.getReturnType().Item2;
                var context = new VelocityContext();
                var nonterminal = returnType as NonterminalNamedValueType;
                var nt = nonterminal != null ? nonterminal.getNonterminal() : null;
                string type = nt != null ? nt.GetSourcePsiInterfaceName() : EnvironmentNames.GetShortName(returnType.GetGeneratedText());
                string fqSourceType;
                if (nt != null)
                {
                    fqSourceType = nt.GetFqSourcePsiInterfaceName();
                }
                else
                {
                    fqSourceType = returnType.GetGeneratedText();
                }

                context.Put("truetype", method.isSemantic() ? GetFqSemanticPsiInterfaceName() : GetFqSourcePsiInterfaceName());
                context.Put("type", EnvironmentNames.UndecorateInterfaceName(type));
                context.Put("fqsourcetype", fqSourceType);
                context.Put("fqtype", returnType.GetGeneratedText());
                context.Put("get", method.getName());
                list.Add(mult ? writer.ExpandTemplateToString("Nonterminal.Test.GetterPlural", context) : writer.ExpandTemplateToString("Nonterminal.Test.Getter", context));
            }
        }

        /// <summary>
        /// Collects getter tests from both interfaces, then adds one case per distinct interface
        /// nonterminal among the extenders; this nonterminal is in the set from the start, so
        /// extenders that resolve to it get no case.
        /// </summary>
        public string GenerateTest(CodeWriter writer)
        {
            VelocityContext context = new VelocityContext();
            context.Put("type", EnvironmentNames.UndecorateInterfaceName(GetSourcePsiInterfaceName()));
            context.Put("fqtype", GetFqSourcePsiInterfaceName());
            var getters = new List<String>();
            var cases = new List<String>();
            GenerateInterfaceTest(writer, GenerationInfo.mySourceInterface, getters);
            GenerateInterfaceTest(writer, GenerationInfo.mySemanticInterface, getters);
            Nonterminal[] exts = GetExtendingNonterminals();
            if (exts != null)
            {
                var set = new HashSet<Nonterminal>();
                set.Add(this);
                for (int i = 0; i < exts.Length; i++)
                {
                    Nonterminal nt = exts[i].GetInterfaceNonterminal();
                    if (!set.Contains(nt))
                    {
                        set.Add(nt);
                        VelocityContext casecontext = new VelocityContext();
                        casecontext.Put("type", EnvironmentNames.UndecorateInterfaceName(nt.GetSourcePsiInterfaceName()));
                        casecontext.Put("fqsourcetype", nt.GetFqSourcePsiInterfaceName());
                        casecontext.Put("first", i == 0 ? "yes" : "");

                        cases.Add(writer.ExpandTemplateToString("Nonterminal.Test.Interface", casecontext));
                    }
                }
            }
            context.Put("iface", myIsInterface ? "yes" : "");
            context.Put("getterlist", getters);
            context.Put("caselist", cases);
            return writer.ExpandTemplateToString("Nonterminal.Test", context);
        }

        /// <summary>
        /// Follows ResultNonterminal links until it reaches a nonterminal without one, which is
        /// returned.
        /// </summary>
        public Nonterminal GetRepresentingNonterminal()
        {
            Nonterminal nt = this;
            while (nt.ResultNonterminal != null)
            {
                nt = nt.ResultNonterminal;
            }
            return nt;
        }

        public bool IsAuxiliary()
        {
            return ResultNonterminal != null;
        }

        /// <summary>
        /// Each predicate lists the kinds that produce no output of that sort; interfaces still get
        /// a navigator but no stub or element type, and abstract nonterminals still get an element
        /// type.
        /// </summary>
        public bool DoesNotProduceStub()
        {
            return IsPrivate || IsAbstract || IsInterface || IsAuxiliary();
        }

        public bool DoesNotProduceNavigator()
        {
            return IsPrivate || IsAbstract || IsAuxiliary();
        }

        public bool DoesNotProduceElementType()
        {
            return IsPrivate || IsInterface || IsAuxiliary();
        }

        public bool IsUndefined()
        {
            return Rule is NotDefinedRule;
        }

        /// <summary>
        /// Creates a fresh list of edges from each referencing rule recorded during preprocessing
        /// to this nonterminal.
        /// </summary>
        public override List<GrammarEdge> GetInEdges()
        {
            var edges = new List<GrammarEdge>();
            foreach (Rule rule in myReferencedRules)
            {
                edges.Add(new GrammarEdge(rule, this));
            }
            return edges;
        }

        /// <summary>
        /// Returns the first role with the constant name, or null; GetRolesByConstantName returns
        /// all of them.
        /// </summary>
        public Role GetRoleByConstantName(string constantName)
        {
            List<Role> roles = GetRoles();
            foreach (Role role in roles)
            {
                if (role.ConstantName.Equals(constantName))
                {
                    return role;
                }
            }
            return null;
        }

        public List<Role> GetRolesByConstantName(string constantName)
        {
            var result = new List<Role>();
            List<Role> roles = GetRoles();
            foreach (Role role in roles)
            {
                if (role.ConstantName.Equals(constantName))
                {
                    result.Add(role);
                }
            }
            return result;
        }

        /// <summary>
        /// An array role is one whose combined role info is multiple or which is an array itself.
        /// GetType uses the dictionary indexer, so an unknown constant name throws.
        /// </summary>
        public bool IsRoleArray(Role role)
        {
            Tuple<INamedValueType, bool> tt = GetRoleInfo().GetType(role.ConstantName);
            return tt.Item2 || role.isArray();
        }

        /// <summary>
        /// An unknown symbol gives an empty set instead of null.
        /// </summary>
        private HashSet<string> GetChildRolesBySymbol(Symbol symbol)
        {
            HashSet<string> result = GetRoleInfo().GetAllChildRoles(symbol);
            return result ?? new HashSet<string>();
        }

        /// <summary>
        /// For a nonterminal, sums the roles recorded for it, for all its ancestors, and for all
        /// its extenders and their extenders. The role is determined only if that total is at most
        /// one. Example: a symbol with one role whose super also has a role gives two, so it is not
        /// determined.
        /// </summary>
        public bool IsSymbolDeterminesChildRole(Symbol symbol)
        {
            var nt = symbol as Nonterminal;
            if (nt != null)
            {
                var stack = new Stack<Nonterminal>();
                stack.Push(nt);
                int size = 0;
                Nonterminal top;
                while (stack.Any())
                {
                    top = stack.Pop();
                    size += GetChildRolesBySymbol(top).Count();
                    Nonterminal[] supers = top.GetSuperNonterminals();
                    for (int i = 0; i < supers.Length; i++)
                    {
                        Nonterminal super = supers[i];
                        stack.Push(super);
                    }
                }
                // The downward pass starts from the extenders, so the symbol itself is counted
                // only once, in the upward pass.
                pushExtendingNonterminals(nt, stack);
                while (stack.Any())
                {
                    top = stack.Pop();
                    size += GetChildRolesBySymbol(top).Count();
                    pushExtendingNonterminals(top, stack);
                }

                return size <= 1;
            }
            return GetChildRolesBySymbol(symbol).Count() <= 1;
        }

        private void pushExtendingNonterminals(Nonterminal nonterminal, Stack<Nonterminal> stack)
        {
            Nonterminal[] exts = nonterminal.GetExtendingNonterminals();
            for (int i = 0; i < exts.Length; i++)
            {
                Nonterminal ext = exts[i];
                stack.Push(ext);
            }
        }

        private HashSet<Symbol> GetAllSymbolsInChildRoles()
        {
            return GetRoleInfo().GetAllSymbolsInChildRoles();
        }

        /// <summary>
        /// Checks every advanced-getter path recorded for this nonterminal against the grammar,
        /// reporting problems to the diagnostics.
        /// </summary>
        public void ValidatePsi(Diagnostics diagnostics)
        {
            foreach (Grammar.Path path in myGrammarPaths)
            {
                Grammar.ValidatePath(this, path, diagnostics);
            }
        }

        public void ValidateParser(Diagnostics diagnostics)
        {
            if (!IsSemanticDeclaration)
            {
                myRule.validateParser(diagnostics);
            }
        }

        /// <summary>
        /// The parsing-context name is the uppercased nonterminal name, for example "expr" gives
        /// "EXPR".
        /// </summary>
        public string GetParsingContextName()
        {
            return Name.ToUpper();
        }

        /// <summary>
        /// Emits a follow-set test case for this nonterminal's parsing context.
        /// </summary>
        public string GenerateIsInFollowsCase(CodeWriter writer)
        {
            TerminalSet follow = Grammar.Follow(this);
            HashSet<TerminalOccurence> terms = follow.TerminalOccurences;
            VelocityContext context = new VelocityContext();
            context.Put("context", GetParsingContextName());
            context.Put("followcheck", Grammar.GenerateTermSetCheck(terms, writer, false));

            return writer.ExpandTemplateToString("Nonterminal.IsInFollowsCase", context);
        }

        protected override string GetSymbolTypePackageName()
        {
            return Grammar.Options.PsiStubsPackageName;
        }

        /// <summary>
        /// Collects what is generated for one nonterminal: source and semantic interfaces, the stub
        /// class implementing them, two navigator classes, and maps from role constant names to the
        /// generated write methods.
        /// </summary>
        public class GenerationInformation
        {
            /// <summary>
            /// The five maps are keyed by child-role constant names; adders and removers are filled
            /// for multiple getters, setters for single ones.
            /// </summary>
            private readonly Dictionary<string, GeneratedMethod> myConstantNameToAdderAfterMap = new Dictionary<string, GeneratedMethod>();

            private readonly Dictionary<string, GeneratedMethod> myConstantNameToAdderBeforeMap = new Dictionary<string, GeneratedMethod>();

            private readonly Dictionary<string, GeneratedMethod> myConstantNameToGetterMap = new Dictionary<string, GeneratedMethod>();

            private readonly Dictionary<string, GeneratedMethod> myConstantNameToRemoverMap = new Dictionary<string, GeneratedMethod>();

            private readonly Dictionary<string, GeneratedMethod> myConstantNameToSetterMap = new Dictionary<string, GeneratedMethod>();

            private readonly Nonterminal myOwner;

            /// <summary>
            /// Readonly, unlike the other generated types, so JoinWith and FindCommonInfo never
            /// swap the stub class out.
            /// </summary>
            public readonly GeneratedClass myStubClass = new GeneratedClass();

            public GeneratedClass myNavigatorClass = new GeneratedClass();

            public GeneratedClass myNodeNavigatorClass = new GeneratedClass();

            public GeneratedInterface mySemanticInterface = new GeneratedInterface();

            public GeneratedInterface mySourceInterface = new GeneratedInterface();

            public GenerationInformation(Nonterminal owner)
            {
                myOwner = owner;
            }

            /// <summary>
            /// Uses the indexer, so a constant name with no setter throws KeyNotFoundException.
            /// </summary>
            public GeneratedMethod GetSetterByConstantName(string constantName)
            {
                return myConstantNameToSetterMap[constantName];
            }

            /// <summary>
            /// Internal methods go straight into the stub class. Others are added to the semantic
            /// or source interface, and the stub gets the method that interface returns.
            /// </summary>
            private void AddMethod(GeneratedMethod method)
            {
                if (method.isInternal())
                {
                    myStubClass.AddMethod(method);
                    return;
                }
                GeneratedMethod proto;
                if (method.isSemantic())
                {
                    proto = mySemanticInterface.AddMethod(method);
                }
                else
                {
                    proto = mySourceInterface.AddMethod(method);
                }
                myStubClass.AddMethod(proto);
            }

            /// <summary>
            /// Roles without a getter name are ignored. The getter is recorded by role constant
            /// name. A semantic getter also gets a companion with the name plus "Node", returning
            /// the source type, so "Foo" also yields "FooNode".
            /// </summary>
            private void AddGetter(Role role)
            {
                string getter = role.GetterName;
                if (getter == null)
                {
                    return;
                }

                var returnType = role.getGetterType();
                var roleGetter = new GeneratedGetter(myOwner, getter, MakeArrayPossibly(returnType, role), role);

                myConstantNameToGetterMap[role.ConstantName] = roleGetter;
                AddMethod(roleGetter);
                if (roleGetter.isSemantic())
                {
                    INamedValueType sourceType = returnType.Item1.GetSourceType();
                    Tuple<INamedValueType, bool> newReturnType = MakeArrayPossibly(new Tuple<INamedValueType, bool>(sourceType, returnType.Item2), role);
                    var sourceGetter = new GeneratedGetter(myOwner, getter + "Node", newReturnType, role);
                    AddMethod(sourceGetter);
                }
            }

            /// <summary>
            /// Pairs the type with itself so that only the multiple flag can change: it becomes
            /// true when it already was or when the owner treats the role as an array.
            /// </summary>
            private Tuple<INamedValueType, bool> MakeArrayPossibly(Tuple<INamedValueType, bool> newReturnType, Role role)
            {
                return FindCommonType(newReturnType, new Tuple<INamedValueType, bool>(newReturnType.Item1, myOwner.IsRoleArray(role)));
            }

            public void AddRoles(List<Role> roles)
            {
                foreach (Role role in roles)
                {
                    AddGetter(role);
                }
            }

            private Nonterminal GetOwner()
            {
                return myOwner;
            }

            /// <summary>
            /// Joins each of the five generated types with its counterpart; the role-name maps are
            /// not part of the join.
            /// </summary>
            public void JoinWith(GenerationInformation other)
            {
                mySourceInterface.joinWith(other.mySourceInterface);
                mySemanticInterface.joinWith(other.mySemanticInterface);
                myStubClass.JoinWith(other.myStubClass);
                myNavigatorClass.JoinWith(other.myNavigatorClass);
                myNodeNavigatorClass.JoinWith(other.myNodeNavigatorClass);
            }

            /// <summary>
            /// Records the getter's path for ValidatePsi before adding the method.
            /// </summary>
            public void AddAdvancedGetter(GeneratedAdvancedGetter getter)
            {
                myOwner.myGrammarPaths.Add(getter.GrammarPath);
                AddMethod(getter);
            }

            /// <summary>
            /// For each super, moves shared methods from this nonterminal's interfaces up into the
            /// super's interfaces of the same kind.
            /// </summary>
            public void PullUpMethods()
            {
                Nonterminal[] supers = myOwner.GetSuperNonterminals();
                for (int i = 0; i < supers.Length; i++)
                {
                    Nonterminal super = supers[i];
                    GenerationInformation generationInformation = super.GetGenerationInfo();
                    mySourceInterface.pullUpMethods(generationInformation.mySourceInterface);
                    mySemanticInterface.pullUpMethods(generationInformation.mySemanticInterface);
                }
            }

            /// <summary>
            /// Only semantic interface methods have their return types recomputed.
            /// </summary>
            public void CalcTrueTypes()
            {
                foreach (GeneratedMethod method in mySemanticInterface.GetMethods())
                {
                    method.CalcReturnType();
                }
            }

            private GeneratedMethod AddMethod(HashSet<GeneratedMethod> to, GeneratedMethod method)
            {
                to.Add(method);
                return method;
            }

            private static void AddTagged(Dictionary<string, GeneratedMethod> to, string tag, GeneratedMethod method)
            {
                if (tag != null)
                {
                    to.Add(tag, method);
                }
            }

            /// <summary>
            /// Derives write methods and navigators from the navigation getters. Each semantic
            /// getter gets a semantic navigator method; each source getter returning a nonterminal
            /// gets a node navigator method. Multiple getters gain adders and a remover unless
            /// working PSI is generated; single ones gain a setter. New methods are collected first
            /// and added after both loops, so the loops see only the methods present before this
            /// call.
            /// </summary>
            public void AddImplicitMethods()
            {
                HashSet<GeneratedMethod> semImplicit = new HashSet<GeneratedMethod>();
                HashSet<GeneratedMethod> sourceImplicit = new HashSet<GeneratedMethod>();
                foreach (GeneratedMethod method in mySemanticInterface.GetMethods())
                {
                    if (!ProducesNavigationMethod(method))
                    {
                        continue;
                    }
                    String methodName = method.getSingularName();
                    // The tag is the child role only for single-step paths and null otherwise; a
                    // null tag is not entered in the maps. Adding to these maps with Add throws if
                    // two semantic getters produce the same tag.
                    string tag = method.GrammarPath.PathElements.Count == 1 ? method.GrammarPath.LastElement.ChildRole : null;
                    myNavigatorClass.AddMethod(new GeneratedNavigationMethod(methodName, method.GrammarPath, method.getReturnType().Item1, true));

                    Nonterminal owner = myOwner;
                    if (method.isMultiple())
                    {
                        Tuple<INamedValueType, bool> info = NonterminalUtil.GetSingularType(method.getReturnType());
                        if (!GetOwner().Grammar.Options.GenerateWorkingPsi)
                        {
                            AddTagged(myConstantNameToAdderAfterMap, tag, AddMethod(semImplicit, new GeneratedAdderAfter(owner, methodName, info, method)));
                            AddTagged(myConstantNameToAdderBeforeMap, tag, AddMethod(semImplicit, new GeneratedAdderBefore(owner, methodName, info, method)));
                            AddTagged(myConstantNameToRemoverMap, tag, AddMethod(semImplicit, new GeneratedRemover(owner, methodName, info, method)));
                        }
                    }
                    else
                    {
                        AddTagged(myConstantNameToSetterMap, tag, AddMethod(semImplicit, new GeneratedSetter(owner, methodName, method.getReturnType(), method)));
                    }
                }

                foreach (GeneratedMethod method in mySourceInterface.GetMethods())
                {
                    if (!ProducesNavigationMethod(method))
                    {
                        continue;
                    }
                    // Source getters returning non-nonterminal types get no navigator and no write
                    // methods.
                    if (!(method.getReturnType().Item1 is NonterminalNamedValueType))
                    {
                        continue;
                    }
                    String methodName = method.getSingularName();
                    // Unlike the semantic loop, the tag always comes from the last path element,
                    // and entries are written with the indexer, so a later getter with the same
                    // tag replaces an earlier one.
                    string tag = method.GrammarPath.LastElement.ChildRole;

                    myNodeNavigatorClass.AddMethod(new GeneratedNavigationMethod(methodName, method.GrammarPath, method.getReturnType().Item1, false));

                    Nonterminal owner = myOwner;
                    if (method.isMultiple())
                    {
                        Tuple<INamedValueType, bool> info = NonterminalUtil.GetSingularType(method.getReturnType());
                        if (!GetOwner().Grammar.Options.GenerateWorkingPsi)
                        {
                            myConstantNameToAdderAfterMap[tag] = AddMethod(sourceImplicit, new GeneratedAdderAfter(owner, methodName, info, method));
                            myConstantNameToAdderBeforeMap[tag] = AddMethod(sourceImplicit, new GeneratedAdderBefore(owner, methodName, info, method));
                            myConstantNameToRemoverMap[tag] = AddMethod(sourceImplicit, new GeneratedRemover(owner, methodName, info, method));
                        }
                    }
                    else
                    {
                        myConstantNameToSetterMap[tag] = AddMethod(sourceImplicit, new GeneratedSetter(owner, methodName, method.getReturnType(), method));
                    }
                }

                // Implicit methods go into both their interface and the stub class.
                foreach (GeneratedMethod method in semImplicit)
                {
                    mySemanticInterface.AddMethod(method);
                    myStubClass.AddMethod(method);
                }

                foreach (GeneratedMethod method in sourceImplicit)
                {
                    mySourceInterface.AddMethod(method);
                    myStubClass.AddMethod(method);
                }
            }
        }

        /// <summary>
        /// Supplies the default parser body: the element-creation code for public non-interface
        /// nonterminals, followed by the rule's parser code.
        /// </summary>
        private class MyParserBodyGenerator : IParserBodyGenerator
        {
            private readonly Nonterminal myNonterminal;

            public MyParserBodyGenerator(Nonterminal nonterminal)
            {
                myNonterminal = nonterminal;
            }

            public string GetParsingFunctionName()
            {
                return myNonterminal.GetParserFunctionName();
            }

            public string GenerateParserBody(IGeneratorHelper helper, CodeWriter printer)
            {
                VelocityContext context = new VelocityContext();
                // Interfaces and private nonterminals build no element of their own, so they get
                // neither a result assignment nor element creation.
                context.Put("resultasgn", myNonterminal.myIsInterface || myNonterminal.IsPrivate ? "" : "yes");
                if (!myNonterminal.myIsInterface && !myNonterminal.IsPrivate)
                {
                    context.Put("createelem", myNonterminal.GenerateElementCreation(printer));
                }

                context.Put("ruleparser", myNonterminal.Rule.generateParser(helper, printer));

                return printer.ExpandTemplateToString("Nonterminal.ParserBody", context);
            }
        }

        /// <summary>
        /// Combines role information across a rule: per role constant name, a ChildRoleInfo merged
        /// as sequence or alternative; per symbol, the set of role names it fills.
        /// </summary>
        public class RoleInfo
        {
            private readonly Dictionary<string, ChildRoleInfo> myRoleInfos = new Dictionary<string, ChildRoleInfo>();

            private readonly Dictionary<Symbol, HashSet<string>> mySymbolToRoles = new Dictionary<Symbol, HashSet<string>>();

            /// <summary>
            /// Starts with one role filled by one symbol; a null symbol records the role without
            /// binding any symbol.
            /// </summary>
            public RoleInfo(Symbol symbol, Role role)
            {
                var info = new ChildRoleInfo(role);
                AddRoleInfo(role.ConstantName, info, false);
                BindSymbolToRole(symbol, role.ConstantName);
            }

            public RoleInfo()
            {
            }

            private void BindSymbolToRole(Symbol symbol, string role)
            {
                if (symbol == null)
                {
                    return;
                }

                // Nonterminals are stored under their representing nonterminal, so auxiliaries
                // share an entry with their target.
                symbol = symbol is Nonterminal ? ((Nonterminal) symbol).GetRepresentingNonterminal() : symbol;

                HashSet<string> roles;
                if (!mySymbolToRoles.TryGetValue(symbol, out roles))
                {
                    roles = new HashSet<string>();
                    mySymbolToRoles.Add(symbol, roles);
                }
                roles.Add(role);
            }

            /// <summary>
            /// The first info for a name is stored as given; later ones are merged with the stored
            /// one, in sequence when seq is true and as alternatives otherwise.
            /// </summary>
            private void AddRoleInfo(string name, ChildRoleInfo roleInfo, bool seq)
            {
                ChildRoleInfo oldInfo;
                if (!myRoleInfos.TryGetValue(name, out oldInfo))
                {
                    myRoleInfos.Add(name, roleInfo);
                }
                else
                {
                    ChildRoleInfo newInfo = seq ? oldInfo.CombineSeq(roleInfo) : oldInfo.CombineAlt(roleInfo);
                    myRoleInfos[name] = newInfo;
                }
            }

            private void JoinSymbols(RoleInfo other)
            {
                foreach (Symbol symbol in other.mySymbolToRoles.Keys)
                {
                    HashSet<string> roles = other.mySymbolToRoles[symbol];
                    foreach (string role in roles)
                    {
                        BindSymbolToRole(symbol, role);
                    }
                }
            }

            /// <summary>
            /// Alternative join: roles found in both are merged with CombineAlt, and symbol
            /// bindings are united.
            /// </summary>
            public void JoinWith(RoleInfo other)
            {
                foreach (KeyValuePair<string, ChildRoleInfo> entry in other.myRoleInfos)
                {
                    AddRoleInfo(entry.Key, entry.Value, false);
                }
                JoinSymbols(other);
            }

            /// <summary>
            /// Sequence join: as JoinWith, but shared roles are merged with CombineSeq.
            /// </summary>
            public void JoinWithSeq(RoleInfo other)
            {
                foreach (KeyValuePair<string, ChildRoleInfo> entry in other.myRoleInfos)
                {
                    AddRoleInfo(entry.Key, entry.Value, true);
                }
                JoinSymbols(other);
            }

            public Tuple<INamedValueType, bool> GetType(string constantName)
            {
                return myRoleInfos[constantName].GetReturnType();
            }

            /// <summary>
            /// Returns the role set for the symbol as stored, or null when the symbol has none;
            /// callers wrap this.
            /// </summary>
            public HashSet<string> GetAllChildRoles(Symbol symbol)
            {
                return mySymbolToRoles.TryGetValue(symbol);
            }

            /// <summary>
            /// Returns a new set, so callers can change it without touching the map.
            /// </summary>
            public HashSet<Symbol> GetAllSymbolsInChildRoles()
            {
                return new HashSet<Symbol>(mySymbolToRoles.Keys);
            }
        }

        /// <summary>
        /// Preprocessing visitor: every visited rule gets this owner. References to nonterminals,
        /// whether direct or through a phantom with a referenced nonterminal, are registered with
        /// the referenced nonterminal and are not descended into.
        /// </summary>
        private class RuleVisitorPreprocess : RuleVisitor
        {
            private readonly Nonterminal myOwner;

            public RuleVisitorPreprocess(Nonterminal owner)
            {
                myOwner = owner;
            }

            public override object VisitRule(Rule r)
            {
                r.Owner = myOwner;
                return base.VisitRule(r);
            }

            public override object VisitNonterminalRule(NonterminalRule r)
            {
                r.Owner = myOwner;
                r.GetNonterminal().AddReferencedRule(r);
                return null;
            }

            public override object VisitPhantomRule(PhantomRule r)
            {
                r.Owner = myOwner;
                if (r.getReferencedNonterminal() != null)
                {
                    r.getReferencedNonterminal().AddReferencedRule(r);
                }
                return null;
            }
        }

        /// <summary>
        /// Data for one line of an interface navigator's dispatch method, read by the navigation
        /// method templates.
        /// </summary>
        private class SubtypeNavigatorCall
        {
            public SubtypeNavigatorCall(bool multiple, string name, string returnType)
            {
                IsMultiple = multiple;
                NavigatorName = name;
                ReturnType = returnType;
            }
            public bool IsMultiple { get; private set; }
            public string NavigatorName { get; private set; }
            public string ReturnType { get; private set; }
        }
    }
}
