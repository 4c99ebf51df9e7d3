/*
 * Models one named child role of a grammar rule. A role has a constant name and an optional getter
 * name, each of which may be a template parameter, plus optional named parameters such as type,
 * inverse, start, finish and returntype. Roles are copied, optionally through a ParameterBinding
 * that substitutes parameter-valued names and values. A role later receives its symbol and value
 * type from one of the obtainReturnType overloads. Type queries then answer from a custom
 * returntype, from a phantom rule resolved through the owner's name-to-type map, or from the
 * symbol. generateParserForChild wraps child parser code for essential roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen
{
    public class Role
    {
        public string GetterName { get; private set; }
        public int SourceLine { get; set; }

        public String ConstantName
        {
            get;
            private set;
        }

        /// <summary>
        /// These are the names of the named parameters a role may carry.
        /// INTERFACE_PARAMETER_SEMANTIC and INVERSEONLY_PARAMETER_TRUE are allowed values, not
        /// names.
        /// </summary>
        public static String INTERFACE_PARAMETER;
        public static String INTERFACE_PARAMETER_SEMANTIC;
        public static String INVERSE_PARAMETER;
        public static String INVERSEONLY_PARAMETER;
        public static String INVERSEONLY_PARAMETER_TRUE;
        public static String START_PARAMETER;
        public static String FINISH_PARAMETER;
        public static String RETURNTYPE_PARAMETER;
        public static String CACHED_PARAMETER;

        /// <summary>
        /// In C#, static field initializers run before the static constructor body. That is why
        /// ourValidNamedParameterValues, declared further down, already exists when the Add calls
        /// run.
        /// </summary>
        static Role()
        {
            INTERFACE_PARAMETER = "type";
            INTERFACE_PARAMETER_SEMANTIC = "semantic";
            INVERSE_PARAMETER = "inverse";
            INVERSEONLY_PARAMETER = "inverseOnly";
            INVERSEONLY_PARAMETER_TRUE = "true";
            START_PARAMETER = "start";
            FINISH_PARAMETER = "finish";
            RETURNTYPE_PARAMETER = "returntype";
            CACHED_PARAMETER = "cached";

            // Only type and inverseOnly get a closed set of values; any other name accepts any
            // value. Add throws on a duplicate key, so each name may appear only once here.
            ourValidNamedParameterValues.Add(INTERFACE_PARAMETER, new String[] { INTERFACE_PARAMETER_SEMANTIC});
            ourValidNamedParameterValues.Add(INVERSEONLY_PARAMETER, new String[] { INVERSEONLY_PARAMETER_TRUE});
        }

        private static readonly Dictionary<String, String[]> ourValidNamedParameterValues = new Dictionary<string, string[]>();

        /// <summary>
        /// An immutable name/value pair. When myValueIsParameter is set, the value is a parameter
        /// name that a ParameterBinding resolves, not a literal.
        /// </summary>
        public class NamedParameter
        {
            public NamedParameter(String name, String value, bool valueIsParameter)
            {
                myName = name;
                myValue = value;
                myValueIsParameter = valueIsParameter;
            }
            public String getName()
            {
                return myName;
            }
            public String getValue()
            {
                return myValue;
            }

            private readonly String myName;
            private readonly String myValue;
            private readonly bool myValueIsParameter;

            /// <summary>
            /// Always returns a new pair whose value is not a parameter. With a null binding, a
            /// parameter-valued entry keeps the parameter name as its literal value. For example,
            /// ("type", "T", true) with T bound to "semantic" becomes ("type", "semantic", false).
            /// </summary>
            public NamedParameter rebind(ParameterBinding binding)
            {
                String rebindedValue;
                if (myValueIsParameter && binding != null)
                {
                    rebindedValue = binding.getParameterValue(myValue);
                }
                else
                {
                    rebindedValue = myValue;
                }
                return new NamedParameter(myName, rebindedValue, false);
            }

            /// <summary>
            /// Parameter-valued entries pass without a check, because their real value is only
            /// known after rebinding. A name with no entry in the table (null) passes. Otherwise
            /// the match is exact and case-sensitive, so type=semantic passes and type=Semantic
            /// fails.
            /// </summary>
            public bool validate()
            {
                if (myValueIsParameter) return true;
                String[] validValues = ourValidNamedParameterValues.TryGetValue(myName);
                if (validValues == null) return true;
                for (int i = 0; i < validValues.Length; i++)
                {
                    if (validValues[i].Equals(myValue)) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The owning rule. It is assigned after construction and is read by phantom-type lookup,
        /// validate and calcPhantomType.
        /// </summary>
        public RoledRule Rule
        {
            get;
            set;
        }

        private readonly bool myConstantNameIsParameter;
        private readonly bool myEssential;
        private readonly bool myGetterNameIsParameter;
        private readonly NamedParameter[] myNamedParameters;
        private bool myIsArray;
        /// <summary>
        /// myPhantomRule, mySymbol and myValueType stay null until an obtainReturnType overload
        /// fills them in.
        /// </summary>
        private PhantomRule myPhantomRule;
        private Symbol mySymbol;
        private INamedValueType myValueType;

        public Role(bool essential,
                    String constantName,
                    String getterName,
                    bool constantNameParam,
                    bool getterNameParam,
                    NamedParameter[] namedParams)
        {
            myEssential = essential;
            ConstantName = constantName;
            GetterName = getterName;
            myConstantNameIsParameter = constantNameParam;
            myGetterNameIsParameter = getterNameParam;
            myNamedParameters = namedParams;
        }

        /// <summary>
        /// Copies every field. The myNamedParameters array is shared with other by reference, not
        /// cloned.
        /// </summary>
        public Role(Role other) 
        {
            Rule = other.Rule;
            myEssential = other.myEssential;
            ConstantName = other.ConstantName;
            GetterName = other.GetterName;
            mySymbol = other.mySymbol;
            myPhantomRule = other.myPhantomRule;
            myValueType = other.myValueType;
            myConstantNameIsParameter = other.myConstantNameIsParameter;
            myGetterNameIsParameter = other.myGetterNameIsParameter;
            myNamedParameters = other.myNamedParameters;
            myIsArray = other.myIsArray;
            SourceLine = other.SourceLine;
        }

        /// <summary>
        /// Builds a role with no getter name and no named parameters.
        /// </summary>
        public Role(bool essential, String constantName, bool constantNameParam)
            : this(essential, constantName, null, constantNameParam, false, null)
        {
        }

        /// <summary>
        /// Builds a copy that substitutes bound values. A parameter-valued constant or getter name
        /// is looked up in roleBinding. Named parameters are always rebuilt through rebind, so even
        /// with a null binding their parameter flag is cleared.
        /// </summary>
        public Role(Role other, ParameterBinding roleBinding)
        {
            Rule = other.Rule;
            myEssential = other.myEssential;
            mySymbol = other.mySymbol;
            myPhantomRule = other.myPhantomRule;
            myValueType = other.myValueType;
            myConstantNameIsParameter = other.myConstantNameIsParameter;
            myGetterNameIsParameter = other.myGetterNameIsParameter;
            myIsArray = other.myIsArray;
            if (roleBinding != null && myConstantNameIsParameter)
            {
                ConstantName = roleBinding.getParameterValue(other.ConstantName);
            }
            else
            {
                ConstantName = other.ConstantName;
            }
            if (roleBinding != null && myGetterNameIsParameter)
            {
                GetterName = roleBinding.getParameterValue(other.GetterName);
            }
            else
            {
                GetterName = other.GetterName;
            }
            myNamedParameters = rebindParameters(other.myNamedParameters, roleBinding);
            SourceLine = other.SourceLine;
        }

        /// <summary>
        /// Searches linearly and returns the first match, so a duplicated name yields its first
        /// value. Returns null when there are no parameters or no match.
        /// </summary>
        public String getNamedParameter(String parameterName)
        {
            if (myNamedParameters == null)
            {
                return null;
            }

            for (int i = 0; i < myNamedParameters.Length; i++)
            {
                if (myNamedParameters[i].getName().Equals(parameterName))
                    return myNamedParameters[i].getValue();
            }
            return null;
        }

        /// <summary>
        /// Writes &lt;Const&gt; or &lt;Const,Getter&gt;, for example &lt;Body,GetBody&gt;.
        /// </summary>
        public void print(StringBuilder buffer)
        {
            buffer.Append("<");
            buffer.Append(ConstantName);
            if (GetterName != null)
            {
                buffer.Append(",");
                buffer.Append(GetterName);
            }
            buffer.Append(">");
        }

        /// <summary>
        /// Adds one error per invalid parameter and attributes it to Rule. An empty or null
        /// parameter list adds nothing.
        /// </summary>
        public void validate(Diagnostics diagnostics)
        {
            if (myNamedParameters == null)
            {
                return;
            }
            for (int i = 0; i < myNamedParameters.Length; i++)
            {
                NamedParameter para = myNamedParameters[i];
                if (!para.validate())
                {
                    diagnostics.addError(Rule, "Named parameter \"" + para.getName() + "\" has incorrect value \"" +
                                               para.getValue() + "\"");
                }
            }
        }

        private static NamedParameter[] rebindParameters(NamedParameter[] para, ParameterBinding binding)
        {
            if (para == null)
            {
                return null;
            }
            NamedParameter[] newNamedParameters = new NamedParameter[para.Length];
            for (int i = 0; i < para.Length; i++)
            {
                newNamedParameters[i] = para[i].rebind(binding);
            }
            return newNamedParameters;
        }

        /// <summary>
        /// A getter named Body gives myCachedBody. A null GetterName formats as empty, which gives
        /// just myCached.
        /// </summary>
        public String GetCacheName()
        {
            return String.Format("myCached{0}", GetterName);
        }

        /// <summary>
        /// Requires Rule and its owner to be set. Looks up the phantom rule's referenced name, then
        /// takes the semantic or source variant according to the type parameter.
        /// </summary>
        private INamedValueType getPhantomType()
        {
            String refererenceName = myPhantomRule.getReferencedName();
            INamedValueType type = Rule.GetOwner().GetNameToTypeMap()[refererenceName];
            return isSemantic() ? type.GetSemanticType() : type.GetSourceType();
        }

        /// <summary>
        /// The phantom rule comes first. Next, a nonterminal symbol is typed through its
        /// representing nonterminal with no role passed, so returntype and semantic are not
        /// consulted on this path. Otherwise myValueType is returned, which is null before any
        /// obtainReturnType call.
        /// </summary>
        public INamedValueType getType()
        {
            if (myPhantomRule != null)
            {
                return getPhantomType();
            }
            if (mySymbol is Nonterminal) 
            {
                return NonterminalNamedValueType.createTypeForSymbol(((Nonterminal)mySymbol).GetRepresentingNonterminal(), null);
            }
            return myValueType;
        }

        /// <summary>
        /// Unlike getType, a custom returntype takes precedence over everything here and becomes a
        /// literal type. The bool in the tuple is the array flag.
        /// </summary>
        public Util.Tuple<INamedValueType, bool> getGetterType()
        {
            if (getCustomReturnType() != null)
            {
                return new Util.Tuple<INamedValueType, bool>(new LiteralNamedValueType(getCustomReturnType(), false), isArray());
            }
            if (myPhantomRule != null)
            {
                return new Util.Tuple<INamedValueType, bool>(getPhantomType(), isArray());
            }
            return new Util.Tuple<INamedValueType, bool>(myValueType, isArray());
        }

        /// <summary>
        /// Calling calcPhantomType first gives a phantom role its symbol lazily, on first request.
        /// </summary>
        public Symbol getSymbol()
        {
            calcPhantomType();
            return mySymbol;
        }

        public Nonterminal getNonterminal()
        {
            calcPhantomType();
            return mySymbol is Nonterminal ? (Nonterminal)mySymbol : null;
        }

        /// <summary>
        /// Resolves mySymbol from the phantom type. If the result stays null, a warning is added
        /// and the condition still holds on the next call, so the lookup and the warning repeat.
        /// </summary>
        private void calcPhantomType()
        {
            if (myPhantomRule != null && mySymbol == null)
            {
                INamedValueType type = getPhantomType();
                mySymbol = type == null ? null : type.GetSymbol();
                if (mySymbol == null)
                {
                    Rule.GetOwner().Grammar.GetDiagnostics().addWarning(Rule, "Cannot compute element type for child role \"" + ConstantName + "\" in phantom rule");
                }
            }
        }

        /// <summary>
        /// Sets the symbol and then derives the value type. A custom returntype overrides
        /// everything. Otherwise the role gets the nonterminal's type for this role, switched to
        /// its semantic variant when type=semantic.
        /// </summary>
        public void obtainReturnType(Nonterminal nt)
        {
            mySymbol = nt;
            if (getCustomReturnType() != null)
            {
                myValueType = new LiteralNamedValueType(getCustomReturnType(), false);
            }
            else
            {
                myValueType = NonterminalNamedValueType.createTypeForSymbol(nt, this);
                if (isSemantic())
                {
                    myValueType = myValueType.GetSemanticType();
                }
            }
        }

        /// <summary>
        /// Only records the phantom rule. The symbol is resolved later by calcPhantomType, and
        /// myValueType is left unchanged.
        /// </summary>
        public void obtainReturnType(PhantomRule phantomRule)
        {
            myPhantomRule = phantomRule;
        }

        public void obtainReturnType(Terminal t)
        {
            mySymbol = t;
            myValueType = new TerminalNamedValueType(t);
        }

        public bool isArray()
        {
            return myIsArray;
        }

        public void setArray(bool array)
        {
            myIsArray = array;
        }

        /// <summary>
        /// Only ConstantName and GetterName take part, so roles that differ only in parameters,
        /// symbol or array flag compare equal. ConstantName must be non-null.
        /// </summary>
        public override bool Equals(Object o)
        {
            if (ReferenceEquals(this, o)) return true;
            if (!(o is Role)) return false;

            Role role = (Role)o;

            if (!ConstantName.Equals(role.ConstantName)) return false;
            if (GetterName != null ? !GetterName.Equals(role.GetterName) : role.GetterName != null) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int result = ConstantName.GetHashCode();
            // A null getter contributes 0, which matches Equals treating two null getters as
            // equal.
            result = 29 * result + (GetterName != null ? GetterName.GetHashCode() : 0);
            return result;
        }

        public interface ChildParserGenerator
        {
            String generateParser(bool isEssential, IGeneratorHelper helper, CodeWriter printer);
            String getErrorMessage();
            bool canFail();
        }

        /// <summary>
        /// When the role is essential and the child can fail, the child code, generated with
        /// isEssential true, and the escaped error message are expanded into the
        /// Role.ParserForChild template. In every other case the child code is generated with
        /// isEssential false and returned with a trailing newline.
        /// </summary>
        public String generateParserForChild(ChildParserGenerator childParserGenerator, IGeneratorHelper helper, CodeWriter printer)
        {
            if (myEssential && childParserGenerator.canFail())
            {
                VelocityContext context = new VelocityContext();
                context.Put("childparser", childParserGenerator.generateParser(true, helper, printer));
                String errmsg = NonterminalUtil.EscapeStringCharacters(childParserGenerator.getErrorMessage());
                context.Put("errmsg", errmsg);
                return printer.ExpandTemplateToString("Role.ParserForChild", context);
            }
            else
            {
                return childParserGenerator.generateParser(false, helper, printer) + "\n";
            }
        }

        public bool isConstantNameParameter()
        {
            return myConstantNameIsParameter;
        }

        public bool isGetterNameParameter()
        {
            return myGetterNameIsParameter;
        }


        public String getCustomReturnType()
        {
            return getNamedParameter(RETURNTYPE_PARAMETER);
        }

        public bool isSemantic()
        {
            var type = getNamedParameter(INTERFACE_PARAMETER);
            return type != null && type.Equals(INTERFACE_PARAMETER_SEMANTIC);
        }

        /// <summary>
        /// Presence alone counts, so any value makes the role inverse-only. validate is what limits
        /// that value to true.
        /// </summary>
        public bool isInverseGetterOnly()
        {
            return getNamedParameter(INVERSEONLY_PARAMETER) != null;
        }

        /// <summary>
        /// An inverse-only role reuses its own getter name as the inverse getter. Otherwise the
        /// inverse parameter is returned, which may be null.
        /// </summary>
        public string getInverseGetterName()
        {
            if (isInverseGetterOnly())
            {
                return GetterName;
            }
            else return getNamedParameter(INVERSE_PARAMETER);
        }

        /// <summary>
        /// Returns null when no start parameter is given; getFinishName behaves the same way for
        /// finish.
        /// </summary>
        public String getStartName()
        {
            return getNamedParameter(START_PARAMETER);

        }

        public string getFinishName()
        {
            return getNamedParameter(FINISH_PARAMETER);
        }
    }
}
