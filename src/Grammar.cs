/*
 * Holds one grammar's terminals and nonterminals and turns them into generated parser, element
 * type, token type, factory, visitor, test and message code by expanding named Velocity templates
 * through a CodeWriter. Nonterminals are found or created by name, and a sorted list of them is
 * cached and rebuilt after each nonterminal is added. PSI preparation runs as one fixed sequence
 * of passes over all nonterminals. FOLLOW sets are computed by a fixpoint on the first Follow call
 * and kept from then on. Nested types find derivations back to grammar roots, model and validate
 * role paths, and supply the generator helper that nonterminals use to emit checks and syntax
 * errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen {
  using JetBrains.MelbeTra.PsiGen.Generator;
  using JetBrains.MelbeTra.PsiGen.Rules;
  using JetBrains.MelbeTra.PsiGen.Util;

  /// <summary>
  /// Registry and code generator for one grammar; symbols get a back-reference to it when added.
  /// </summary>
  public class Grammar {
    // -------------------------------------------------------------------------
    private GrammarOptions myOptions;
    public GrammarOptions Options {
      get {
        return myOptions;
      }
      private set {
        this.myOptions = value;
      }
    }

    /// <summary>
    /// Static, so the GetTokenType snippet is expanded once per process and then shared by every
    /// Grammar and every printer, whichever printer produced it first.
    /// </summary>
    private static String ourGetTokenType;

    /// <summary>
    /// Receives every symbol that GenerateSyntaxError reports as expected; the shown code only adds
    /// to it.
    /// </summary>
    private readonly HashSet<Symbol> myAllExpectedSymbols = new HashSet<Symbol>();
    /// <summary>
    /// Shared sink for path, validation and generation errors; the validation methods read its
    /// error count.
    /// </summary>
    private readonly Diagnostics myDiagnostics = new Diagnostics();
    /// <summary>
    /// Expanded resource message entries in creation order; the list's count when an entry is added
    /// becomes that entry's id.
    /// </summary>
    private readonly List<String> myErrorMessages = new List<String>();
    private readonly NodeSet myNodeSet;
    private readonly Dictionary<String, Nonterminal> myNonTerminals =
        new Dictionary<String, Nonterminal>();
    /// <summary>
    /// Named paths registered by CreatePath(alias, expr), so that later path expressions can splice
    /// them in by alias.
    /// </summary>
    private readonly Dictionary<String, Path> myPaths = new Dictionary<String, Path>();
    private readonly List<Terminal> myTerminals = new List<Terminal>();

    /// <summary>
    /// Null means stale; adding a nonterminal resets it, adding a terminal does not.
    /// </summary>
    private List<Nonterminal> myCachedNonterminalsAsList;
    /// <summary>
    /// Null until the first Follow call; after that it is never recomputed, so symbols added later
    /// have no entry here.
    /// </summary>
    private Dictionary<Nonterminal, TerminalSet> myFollows;

    /// <summary>
    /// Options are set before the NodeSet is built because the NodeSet receives this grammar.
    /// </summary>
    public Grammar() {
      Options = new GrammarOptions();
      myNodeSet = new NodeSet(this);
    }

    public Terminal[] GetTerminals() {
      return myTerminals.ToArray();
    }

    /// <summary>
    /// Returns null for an unknown alias rather than throwing.
    /// </summary>
    private Path GetPath(String alias) {
      Path path;
      myPaths.TryGetValue(alias, out path);
      return path;
    }

    /// <summary>
    /// Each tuple is (name, role). A null role means Item1 is the alias of a path already
    /// registered, whose elements are copied in order; otherwise Item1 names a nonterminal, created
    /// if absent, paired with role Item2. For example [("A","x"), ("p", null)] with p =
    /// &lt;B:y,C:z&gt; gives &lt;A:x,B:y,C:z&gt;. An unknown alias records an error and returns
    /// null, dropping what was built so far. The result always reads left to right.
    /// </summary>
    public Path CreatePath(List<Tuple<String, String>> pathExpr) {
      var path = new List<PathElem>();
      foreach (var part in pathExpr) {
        if (part.Item2 == null) {
          var alias = part.Item1;
          var existingPath = GetPath(alias);
          if (existingPath == null) {
            myDiagnostics.addError("Can't find path " + StringUtil.Quote(alias));
            return null;
          }
          foreach (var elem in existingPath.GetPathAsArray()) {
            path.Add(elem);
          }
        }
        else
          path.Add(new PathElem(GetNonterminal(part.Item1), part.Item2));
      }

      return new Path(path, true);
    }

    /// <summary>
    /// Only successful paths are registered; Dictionary.Add throws ArgumentException if the alias
    /// is already taken.
    /// </summary>
    public Path CreatePath(String pathAlias, List<Tuple<String, String>> pathExpr) {
      var path = CreatePath(pathExpr);
      if (path != null)
        myPaths.Add(pathAlias, path);
      return path;
    }

    /// <summary>
    /// Returns the cached list itself, so callers share one instance; it is ordered by
    /// Nonterminal.CompareTo, which fixes the order of all generated output built from it.
    /// </summary>
    public List<Nonterminal> GetNonterminals() {
      if (myCachedNonterminalsAsList == null) {
        myCachedNonterminalsAsList = new List<Nonterminal>();

        foreach (Nonterminal nonterminal in myNonTerminals.Values)
          myCachedNonterminalsAsList.Add(nonterminal);

        myCachedNonterminalsAsList.Sort((Nonterminal a, Nonterminal b) => a.CompareTo(b));
      }

      return myCachedNonterminalsAsList;
    }

    /// <summary>
    /// Collects into a fresh set the terminal occurrences that can begin the nonterminal, as
    /// reported by Nonterminal.First.
    /// </summary>
    public static HashSet<TerminalOccurence> First(Nonterminal nt) {
      var result = new HashSet<TerminalOccurence>();

      nt.First(result);

      return result;
    }

    public Diagnostics GetDiagnostics() {
      return myDiagnostics;
    }

    public NodeSet GetNodeSet() {
      return myNodeSet;
    }

    // -------------------------------------------------------------------------
    public void GenerateParser(CodeWriter printer) {
      if (Program.CommandLineArgs.Verbose)
        PrintFollows(Console.Out);

      var contextFirstNonterminals = new List<String>();
      var contextFollow = new List<String>();
      var methods = new List<String>();

      IGeneratorHelper helper = new GrammarGeneratorHelper(this);
      // A set, so a special check used by several nonterminals is declared only once.
      var specialCheckingMethods = new HashSet<String>();

      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsParsingContext) {
          contextFirstNonterminals.Add(nonterminal.GetParsingContextName());
          contextFollow.Add(nonterminal.GenerateIsInFollowsCase(printer));
        }

        // The helper is shared by all nonterminals, so the expected symbols and error messages it
        // records accumulate on this grammar across the whole loop.
        methods.Add(nonterminal.GenerateParser(helper, printer) + "\n"
                    + nonterminal.generateErrorHandler(helper, printer));
        specialCheckingMethods.addAll(nonterminal.Rule.getSpecialChecks());
      }

      var specialCheckList = new List<string>();
      foreach (var specialChecking in specialCheckingMethods) {
        var velocityContext = new VelocityContext();
        velocityContext.Put("specialChecking", specialChecking);
        var result = printer.ExpandTemplateToString("Parser.SpecialCheckingDeclarations", velocityContext);
        specialCheckList.Add(result);
      }

      VelocityContext context = new VelocityContext();
      // The template gets the string "yes" or "no", not a boolean.
      context.Put("abstract", IsParserClassAbstract() ? "yes" : "no");
      context.Put("parserpackage", Options.ParserPackage);
      context.Put("stubpackage", Options.PsiStubsPackageName);
      context.Put("factory", Options.FactoryClassName);
      context.Put("eltype", Options.ElementTypeInterfaceName);
      context.Put("tokentype", Options.TokenTypeInterfaceName);
      context.Put("tokentypepackage", Options.GetTokenTypePackageName());
      context.Put("parser", Options.ParserClassName);
      context.Put("lexer", EnvironmentNames.LexerClassName);
      context.Put("parselist", methods);
      context.Put("parsingContexts", contextFirstNonterminals);
      context.Put("followCases", contextFollow);
      context.Put("specialCheckList", specialCheckList);
      context.Put("parserMessages", Options.ParserMessagesClass);

      printer.ExpandTemplate("Grammar.Parser", context);
    }

    /// <summary>
    /// True as soon as one nonterminal is abstract, has a custom parse function or has no internal
    /// parse function; an empty grammar gives false.
    /// </summary>
    private bool IsParserClassAbstract() {
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsAbstract || nonterminal.IsCustomParseFunction || nonterminal.IsNoInternalParseFunction) {
          return true;
        }
      }
      return false;
    }

    /// <summary> Adds a new symbol (terminal or non-terminal) to the grammar
    /// </summary>
    public void Add(Symbol symbol) {
      if (symbol is Terminal) {
        var terminal = (Terminal) symbol;
        myTerminals.Add(terminal);
        myTerminals.Sort((Terminal a, Terminal b) => a.CompareTo(b));
      }
      else {
        var nonterminal = (Nonterminal) symbol;
        myNonTerminals.Add(nonterminal.Name, nonterminal);

        // Invalidates the sorted list so the next GetNonterminals call includes the new
        // nonterminal.
        myCachedNonterminalsAsList = null;
      }

      symbol.Grammar = this;
    }

    /// <summary>
    /// Prints one "Name : rule;" per nonterminal in sorted order, separated by newlines with no
    /// trailing newline, e.g. "A : ...;\nB : ...;".
    /// </summary>
    public void Write(StringBuilder buffer) {
      var firstNt = true;
      foreach (var nonterminal in GetNonterminals()) {
        if (!firstNt) {
          buffer.Append('\n');
        }
        buffer.Append(nonterminal.Name);
        buffer.Append(" : ");
        nonterminal.Rule.print(buffer);
        buffer.Append(";");
        firstNt = false;
      }
    }

    public void Dump() {
      StringBuilder buffer = new StringBuilder();
      Write(buffer);
      Console.Out.WriteLine(buffer);
    }

    /// <summary>
    /// Compares the error count before and after, so only errors added by this pass make it return
    /// false; errors recorded earlier do not.
    /// </summary>
    public bool ValidatePsi() {
      var numErrors = myDiagnostics.errorsCount();
      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.ValidatePsi(myDiagnostics);
      }
      return myDiagnostics.errorsCount() == numErrors;
    }

    /// <summary>
    /// Unlike ValidatePsi, any error already in the diagnostics, including ones from earlier
    /// passes, makes this return false.
    /// </summary>
    public bool ValidateParser() {
      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.ValidateParser(myDiagnostics);
      }

      return !myDiagnostics.hasErrors();
    }

    // -------------------------------------------------------------------------
    // psi generation
    public void PrepareForPsiGeneration() {
      // The order matters: rules are transformed, then preprocessed, then cached data derived from
      // the old rules is dropped before role return types and generation info are computed from
      // the new rules.
      Transform();
      Preprocess();
      ResetCachedData();

      SetReturnTypesForRoles();

      ComputeGenerationInfo();
    }

    /// <summary>
    /// The visitor acts only on RoledRule nodes; the null it returns is the visit result and
    /// carries no meaning.
    /// </summary>
    private void SetReturnTypesForRoles() {
      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.Rule.accept(
          new RuleVisitorEx {RoledRuleAction = (RoledRule r) => {
                               r.SetReturnTypeForRole();
                               return null;
                             }});
      }
    }

    public void Preprocess() {
      foreach (var nonterminal in GetNonterminals())
        nonterminal.Preprocess();
    }

    private void ResetCachedData() {
      foreach (var nonterminal in GetNonterminals())
        nonterminal.ResetCachedData();
    }

    /// <summary>
    /// Every nonterminal is prepared before any rule is transformed; merging the two loops would
    /// let TransformRule run while later nonterminals in the list are still unprepared.
    /// </summary>
    private void Transform() {
      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.PrepareToTransform();
      }

      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.TransformRule();
      }
    }

    /// <summary>
    /// Non-interface nonterminals compute their info first, then every nonterminal propagates, and
    /// only then do interfaces compute theirs, so interfaces see what propagation produced. Method
    /// pull-up runs last and skips auxiliary nonterminals.
    /// </summary>
    private void ComputeGenerationInfo() {
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsInterface) continue;
        nonterminal.ComputeGenerationInfo();
      }

      foreach (var nonterminal in GetNonterminals()) {
        nonterminal.PropagateGenerationInfo();
      }

      foreach (var nonterminal in GetNonterminals()) {
        if (!nonterminal.IsInterface) continue;
        nonterminal.ComputeGenerationInfo();
      }

      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsAuxiliary())
          continue;
        nonterminal.PullUpMethods();
      }
    }

    // -------------------------------------------------------------------------
    // parser generation

    private Dictionary<Nonterminal, TerminalSet> CalculateFollows() {
      var followTails = new Dictionary<Nonterminal, HashSet<NonterminalTail>>();
      var res = new Dictionary<Nonterminal, TerminalSet>();

      foreach (var node in GetNonterminals()) {
        res.Add(node, new TerminalSet(new HashSet<TerminalOccurence>(), true));

        var tails = new HashSet<NonterminalTail>();
        followTails.Add(node, tails);
        node.Rule.updateTails(tails);
      }
      bool changed;
      do {
        changed = false;
        foreach (var kvp in followTails) {
          var nonterminalTails = kvp.Value;
          var parentSet = res[kvp.Key];
          foreach (var tail in nonterminalTails) {
            var nonterminal = tail.Nonterminal;

            var tailFollow = res[nonterminal];
            // Union reports whether it added anything; that result drives the loop.
            var unitedWithTail = tailFollow.Union(tail.Tail);
            if (tail.Tail.HasEmptyElement) {
              // Both unions are evaluated before the ||, so neither is skipped by
              // short-circuiting.
              var unitedWithParentSet = tailFollow.Union(parentSet);
              unitedWithTail = unitedWithTail || unitedWithParentSet;
            }
            changed = changed || unitedWithTail;
          }
        }
      }
      while (changed);

      // These adjustments run after the fixpoint, so extra follows and removals apply only to this
      // nonterminal and are not passed on to nonterminals that end its rules.
      foreach (var node in GetNonterminals()) {
        var ntFollow = res[node];
        ntFollow.TerminalOccurences.addAll(node.AdditionalFollows);
        ntFollow.TerminalOccurences.removeAll(node.NotInFollows);
      }

      return res;
    }

    /// <summary>
    /// Reads myFollows directly, so FOLLOW sets must already have been computed through Follow.
    /// </summary>
    private void PrintFollows(TextWriter outputStream) {
      foreach (var nt in GetNonterminals()) {
        outputStream.Write("Follows for " + nt + ":");
        var terminalSet = myFollows[nt];
        var terminalOccurences = terminalSet.TerminalOccurences;
        foreach (var occurence in terminalOccurences) {
          outputStream.Write(occurence + " ");
        }
        outputStream.WriteLine();
      }
    }

    /// <summary>
    /// Computes every FOLLOW set on first use and caches them; the dictionary indexer throws
    /// KeyNotFoundException for a nonterminal that was not in the grammar when they were computed.
    /// </summary>
    public TerminalSet Follow(Nonterminal nt) {
      if (myFollows == null) {
        myFollows = CalculateFollows();
      }
      return myFollows[nt];
    }

    /// <summary>
    /// Linear search by exact name; a missing terminal is created and registered, which re-sorts
    /// the terminal list.
    /// </summary>
    public Terminal GetTerminal(String text) {
      foreach (Terminal t in myTerminals) {
        if (t.Name.Equals(text)) return t;
      }

      Terminal newTerminal = new Terminal(text);
      Add(newTerminal);
      return newTerminal;
    }

    /// <summary>
    /// Find-or-create by name, so referring to an undeclared nonterminal silently adds it to the
    /// grammar.
    /// </summary>
    public Nonterminal GetNonterminal(String text) {
      if (myNonTerminals.TryGetValue(text, out var nt)) return nt;

      nt = new Nonterminal(text);
      Add(nt);
      return nt;
    }

    public override String ToString() {
      StringBuilder sb = new StringBuilder();
      Write(sb);
      return sb.ToString();
    }

    /// <summary>
    /// Only when reflection is disabled does this return a qualified name on the environment's
    /// token type class; otherwise it returns an empty string, which callers treat as no predefined
    /// type.
    /// </summary>
    private String TryToLocatePredefinedTokenType(String tokenType) {
      if (Options.DisableReflection)
        return EnvironmentNames.TokenTypeClassFQName + "." + tokenType;
      return "";
    }

    /// <summary>
    /// Emits one declaration per nonterminal that produces an element type. Abstract ones with a
    /// custom element type set get nothing, those with a custom element type get an alias to it,
    /// and the rest get an alias only if a predefined token type is found. Concrete ones get a full
    /// constant, indexed consecutively from baseNodeTypeIndex on C#. For example, with base 100 and
    /// nonterminals A (concrete), B (abstract), C (concrete), A gets 100 and C gets 101, and
    /// lasttype is C's element type.
    /// </summary>
    public void GenerateElementTypes(CodeWriter writer, int baseNodeTypeIndex) {
      GrammarOptions opts = Options;
      List<String> declarations = new List<String>();
      String lastElementType = opts.ElementTypeBeforeFirst;
      var ntIndex = baseNodeTypeIndex;
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.DoesNotProduceElementType()) continue;
        if (nonterminal.IsAbstract) {
          if (nonterminal.CustomElementTypeSet != null) continue;
          if (nonterminal.CustomElementType != null) {
            if (!TargetLanguage.isTargetCSharp()) {
              declarations.Add(nonterminal.GetElementType() + " = " + nonterminal.CustomElementType);
            }
            else {
              var context = new VelocityContext();
              context.Put("constname", nonterminal.GetElementType());
              context.Put("othername", nonterminal.CustomElementType);
              declarations.Add(writer.ExpandTemplateToString("ElementType.AbstractConst", context));
            }
          }
          else {
            // The lookup uses the element type name without its first character.
            var alreadyDefinedTokenType = TryToLocatePredefinedTokenType(nonterminal.GetElementType().Substring(1));

            if (!alreadyDefinedTokenType.Equals("")) {
              if (!TargetLanguage.isTargetCSharp()) {
                declarations.Add(nonterminal.GetElementType() + " = " + alreadyDefinedTokenType);
              } else {
                var context = new VelocityContext();
                context.Put("constname", nonterminal.GetElementType());
                context.Put("othername", alreadyDefinedTokenType);
                declarations.Add(writer.ExpandTemplateToString("ElementType.AbstractConst", context));
              }
            }
          }
        }
        else {
          if (TargetLanguage.isTargetCSharp()) {
            // Only concrete nonterminals advance the index, so abstract ones leave no gaps.
            declarations.Add(GetCSharpElementType(nonterminal, ntIndex++, writer));
          }
          else {
            declarations.Add(getJavaElementType(nonterminal));
          }
          // Aliases never move the last element type; only concrete constants do.
          lastElementType = nonterminal.GetElementType();
        }
      }
      VelocityContext context2 = new VelocityContext();
      context2.Put("stubpackage", opts.PsiStubsPackageName);
      context2.Put("constlist", declarations);
      context2.Put("firstelementtype", opts.ElementTypeBeforeFirst);
      if (TargetLanguage.isTargetCSharp()) {
        // The first type is written as an expression, the before-first constant plus one, rather
        // than as a name.
        context2.Put("firsttype", opts.ElementTypeBeforeFirst + " + 1");
        context2.Put("lasttype", lastElementType);
      }

      writer.ExpandTemplate("ElementType", context2);
    }

    private string getJavaElementType(Nonterminal nonterminal) {
      return nonterminal.GetElementType() + " = new IAspectElementType(\"" + nonterminal.GetElementType() + "\")";
    }

    private String GetCSharpElementType(Nonterminal nonterminal, int index, CodeWriter codeWriter) {
      VelocityContext context = new VelocityContext();
      context.Put("constname", nonterminal.GetElementType());
      context.Put("classname", nonterminal.GetElementType() + "_INTERNAL");
      context.Put("stubname", GetPsiStubName(nonterminal));
      context.Put("elementTypeBaseClass", Options.ElementTypeBaseClass);
      context.Put("index", index);
      return codeWriter.ExpandTemplateToString("ElementType.Const", context);
    }

    /// <summary>
    /// Walks terminals in sorted order. A terminal with a predefined token type becomes an alias
    /// and does not advance the chain; every other terminal on C# is declared as the previous one
    /// plus one, starting from TokenTypeBeforeFirst. For example, with before-first X and terminals
    /// a and b, the output is a = X + 1 and b = a + 1, and lasttype is b. Non-empty TokenTypeFirst
    /// and TokenTypeLast options replace the computed first and last values.
    /// </summary>
    public void GenerateTokenTypes(CodeWriter writer) {
      GrammarOptions opts = Options;
      var declarations = new List<String>();
      var lastTokenType = opts.TokenTypeBeforeFirst;

      foreach (var terminal in myTerminals) {
        var alreadyDefinedTokenType = TryToLocatePredefinedTokenType(terminal.Name);
        if (!alreadyDefinedTokenType.Equals("")) {
          // This alias form is used for both target languages.
          declarations.Add(terminal.GetElementType() + " = " + alreadyDefinedTokenType);
        }
        else {
          if (TargetLanguage.isTargetCSharp()) {
            declarations.Add(terminal.GetElementType() + " = " + lastTokenType + " + 1");
          }
          else {
            declarations.Add(terminal.GetElementType() + " = new IAspectElementType(\"" + terminal.GetElementType() + "\")");
          }
          lastTokenType = terminal.GetElementType();
        }
      }

      VelocityContext context = new VelocityContext();
      context.Put("stubpackage", opts.GetTokenTypePackageName());
      context.Put("constlist", declarations);
      if (TargetLanguage.isTargetCSharp()) {
        context.Put("firsttype", opts.TokenTypeFirst.Equals("") ? opts.TokenTypeBeforeFirst + " + 1" : opts.TokenTypeFirst);
        context.Put("lasttype", opts.TokenTypeLast.Equals("") ? lastTokenType : opts.TokenTypeLast);
      }
      writer.ExpandTemplate("TokenType", context);
    }

    /// <summary>
    /// Follows ResultNonterminal links to the last one in the chain; the chain must end for this to
    /// return.
    /// </summary>
    private Nonterminal GetResultNonterminal(Nonterminal nt) {
      var result = nt;
      while (result.ResultNonterminal != null)
        result = result.ResultNonterminal;

      return result;
    }

    /// <summary>
    /// Custom-implementation nonterminals use the class named in the custom implementation package
    /// instead of the usual stub name.
    /// </summary>
    private String GetPsiStubName(Nonterminal nt) {
      if (!nt.IsCustomImpl) return nt.GetPsiStubName();
      return Options.CustomImplPackage + "." + nt.GetPsiCustomImplName();
    }

    /// <summary>
    /// Builds one creation branch per stub-producing nonterminal, creating the stub of the
    /// nonterminal that ends its result chain. On C# these are switch cases; otherwise they form an
    /// if/else chain whose trailing "else " the FactoryStub template has to complete.
    /// </summary>
    public void GenerateFactory(CodeWriter writer) {
      var opts = Options;
      List<String> caselist = new List<String>();
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.DoesNotProduceStub()) continue;
        var stubName = GetPsiStubName(GetResultNonterminal(nonterminal));
        var constName = opts.ElementTypeInterfaceName + "." + nonterminal.GetElementType();
        if (TargetLanguage.isTargetCSharp()) {
          caselist.Add("case " + constName + " : element = new " + stubName + "(); break;");
        }
        else {
          caselist.Add("if (type == " + constName + ") { element = new " + stubName + "(); }\nelse ");
        }
      }

      var context = new VelocityContext();
      context.Put("tokentypepackage", opts.GetTokenTypePackageName());
      context.Put("tokentype", opts.TokenClassName);
      context.Put("stubpackage", opts.PsiStubsPackageName);
      context.Put("caselist", caselist);

      writer.ExpandTemplate("FactoryStub", context);
    }
    /// <summary>
    /// Shared by the three visitor kinds, which differ only in their templates; abstract, private
    /// and auxiliary nonterminals get no visit method.
    /// </summary>
    private void GenerateVisitorImpl(CodeWriter writer, String classTemplate, String methodTemplate) {
      var opts = Options;
      var context = new VelocityContext();
      context.Put("istubpackage", opts.PsiInterfacePackageName);
      context.Put("visitor", opts.VisitorClassName);
      context.Put("visitorsuper", opts.VisitorSuperClassName);
      context.Put("visitsuffix", opts.VisitorMethodSuffixName);
      var methods = new List<String>();
      foreach (var nt in GetNonterminals()) {
        if (nt.IsAbstract || nt.IsPrivate || nt.IsAuxiliary()) continue;
        methods.Add(nt.GenerateVisit(writer, methodTemplate));
      }
      context.Put("visitlist", methods);
      writer.ExpandTemplate(classTemplate, context);
    }
    public void GenerateVisitor(CodeWriter writer) { GenerateVisitorImpl(writer, "Grammar.NodeVisitor", "Nonterminal.NodeVisit"); }
    public void GenerateParametrizedVisitor(CodeWriter writer) { GenerateVisitorImpl(writer, "Grammar.ParametrizedNodeVisitor", "Nonterminal.ParametrizedNodeVisit"); }
    public void GenerateParametrizedVisitor2(CodeWriter writer) { GenerateVisitorImpl(writer, "Grammar.ParametrizedNodeVisitor2", "Nonterminal.ParametrizedNodeVisit2"); }

    /// <summary>
    /// Beyond the plain visitor's filters, this also skips nonterminals that produce no stub, have
    /// no semantic interface or are interfaces.
    /// </summary>
    public void GenerateSemanticVisitor(CodeWriter writer) {
      var opts = Options;
      var context = new VelocityContext();
      context.Put("istubpackage", opts.PsiInterfacePackageName);
      context.Put("visitor", opts.SemanticVisitorClassName);
      var methods = new List<String>();
      foreach (var nt in GetNonterminals()) {
        if (nt.DoesNotProduceStub()) continue;
        if (nt.IsAbstract || nt.IsPrivate
            || nt.IsAuxiliary() || !nt.HasSemanticInterface()
            || nt.IsInterface) continue;
        methods.Add(nt.GenerateSemanticVisit(writer));
      }
      context.Put("visitlist", methods);
      writer.ExpandTemplate("Grammar.Visitor", context);
    }

    /// <summary>
    /// Same filter as GenerateSemanticVisitor, but with the parametrized visit text and template.
    /// </summary>
    public void GenerateParametrizedSemanticVisitor(CodeWriter writer) {
      var opts = Options;
      var context = new VelocityContext();
      context.Put("istubpackage", opts.PsiInterfacePackageName);
      context.Put("visitor", opts.SemanticVisitorClassName);
      var methods = new List<String>();
      foreach (var nt in GetNonterminals()) {
        if (nt.DoesNotProduceStub()) continue;
        if (nt.IsAbstract || nt.IsPrivate
            || nt.IsAuxiliary() || !nt.HasSemanticInterface()
            || nt.IsInterface) continue;
        methods.Add(nt.GenerateParametrizedSemanticVisit(writer));
      }
      context.Put("visitlist", methods);
      writer.ExpandTemplate("Grammar.ParametrizedVisitor", context);
    }

    /// <summary>
    /// For each stub-producing nonterminal whose PSI-first symbols include itself, every
    /// nonterminal reference reachable at the start of its rule must name an interface or private
    /// nonterminal defined by an OR rule. Each such reference is replaced in place by a new OR
    /// rule. Example: E : T ...; with private T : A | E | B. The T in E becomes (A), which also
    /// drops B because it follows the recursive alternative. A failed check prints a message and
    /// stops work on that nonterminal, but replacements already made remain.
    /// </summary>
    public void ElminateRecursion() {
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.DoesNotProduceStub()) continue;
        var firstSymbols1 = new HashSet<Symbol>();
        nonterminal.Rule.PsiFirst(firstSymbols1);
        if (!firstSymbols1.Contains(nonterminal))
          continue;
        if (Program.CommandLineArgs.Verbose) {
          Console.Out.WriteLine("Left recursion found in " + nonterminal);
        }
        var firstNonterminalSubRules = new HashSet<NonterminalRule>();
        collectFirstNtSubRules(firstNonterminalSubRules, nonterminal.Rule);
        var eliminated = true;
        foreach (var subrule in firstNonterminalSubRules) {
          var nt2 = subrule.GetNonterminal();
          if (!nt2.IsInterface && !nt2.IsPrivate) {
            // Failure messages print even without verbose output, unlike the success message.
            Console.Out.WriteLine(
              "Recursion can't be eleminated - non-interface and non-private recursive element type ");
            eliminated = false;
            break;
          }
          var rule = nt2.Rule;
          if (!(rule is OrRule)) {
            Console.Out.WriteLine("Recursion can't be eleminated - non-or rule");
            eliminated = false;
            break;
          }
          // The replacement is made in the rule that directly contains the reference, found by
          // searching down from the nonterminal's own rule.
          var parentRule = findParentRule(nonterminal.Rule, subrule);
          var parentSubrules = parentRule.SubRules;
          var newParentSubrules = new List<Rule>();
          var newRule = new OrRule();
          // The replacement keeps the alternatives of nt2 up to, but not including, the first one
          // that refers back to the recursive nonterminal. An alternative of another kind than
          // NonterminalRule never refers back, so it is kept.
          foreach (var r in nt2.Rule.SubRules) {
            if ((r as NonterminalRule)?.GetNonterminal() == nonterminal) break;
            newRule.addSubRule(r);
          }
          foreach (var parentSubrule in parentSubrules) {
            if (parentSubrule == subrule)
              newParentSubrules.Add(newRule);
            else
              newParentSubrules.Add(parentSubrule);
          }
          parentRule.setSubRules(newParentSubrules);
        }

        if (eliminated && Program.CommandLineArgs.Verbose) {
          Console.Out.WriteLine("Recursion eliminated");
        }
      }
    }

    /// <summary>
    /// Depth-first search comparing references, returning the first rule whose direct children
    /// include desc, or null if none does.
    /// </summary>
    private Rule findParentRule(Rule anc, Rule desc) {
      foreach (var rule in anc.SubRules) {
        if (rule == desc)
          return anc;

        var descendant = findParentRule(rule, desc);
        if (descendant != null)
          return descendant;
      }
      return null;
    }

    /// <summary>
    /// Descends only through the sub-rules that can start a match, stopping at each
    /// NonterminalRule, which is collected rather than entered.
    /// </summary>
    private void collectFirstNtSubRules(HashSet<NonterminalRule> result, Rule rule) {
      if (rule is NonterminalRule) {
        result.Add((NonterminalRule) rule);
        return;
      }
      var subRules = rule.getFirstSubRules();
      foreach (var subRule in subRules) {
        collectFirstNtSubRules(result, subRule);
      }
    }

    /// <summary>
    /// One bitset per nonterminal, in sorted order, put into the Grammar.Bitsets template.
    /// </summary>
    public void GenerateElementTypeBitsets(CodeWriter writer) {
      var opts = Options;
      var context = new VelocityContext();
      context.Put("stubpackage", opts.PsiStubsPackageName);
      context.Put("name", opts.ElementTypeBitsetsInterfaceName);
      var bitsets = new List<String>();
      foreach (var nt in GetNonterminals()) {
        bitsets.Add(nt.GenerateBitset(writer));
      }
      context.Put("bitsets", bitsets);
      writer.ExpandTemplate("Grammar.Bitsets", context);
    }

    /// <summary>
    /// A bitset is used only when the target supports optimized lookahead and at least
    /// TokenBitsetThreshold occurrences have no checking method. If none of them have one, the
    /// bitset alone is returned; otherwise the plain ones go into the bitset, ORed with equality
    /// checks for the rest. Example: threshold 3, five plain terminals and one with a check gives a
    /// bitset test || expectM(); with only two plain terminals, everything is tested by equality.
    /// </summary>
    public String GenerateTermSetCheck(HashSet<TerminalOccurence> termset, CodeWriter printer, bool checkEof) {
      if (TargetLanguage.getTargetLanguageInfo().isOptimizedLookaheadSupported()
          && noSpecialCheckingTerminals(termset) >= Options.TokenBitsetThreshold) {
        if (noSpecialCheckingTerminals(termset) == termset.Count) {
          return GenerateTermSetCheckUsingBitset(termset, printer, checkEof);
        }
        else {
          var terminalsWithoutChecking = new HashSet<TerminalOccurence>();
          var termsWithCheckings = new HashSet<TerminalOccurence>();
          foreach (var termOccurence in termset) {
            if (termOccurence.getCheckingMethod() == null)
              terminalsWithoutChecking.Add(termOccurence);
            else
              termsWithCheckings.Add(termOccurence);
          }
          return GenerateTermSetCheckUsingBitset(terminalsWithoutChecking, printer, checkEof) + "\n||"
                 + GenerateTermSetCheckUsingEquality(termsWithCheckings, printer);
        }
      }
      else
        return GenerateTermSetCheckUsingEquality(termset, printer);
    }

    /// <summary>
    /// Sorted so the output is stable. Plain occurrences compare tokenType with the qualified
    /// element type, and checked ones call expect plus the method name. Every entry but the last
    /// ends with "\n||", and an empty set passes an empty token list to the template.
    /// </summary>
    private String GenerateTermSetCheckUsingEquality(HashSet<TerminalOccurence> termset, CodeWriter printer) {
      var context = new VelocityContext();
      List<string> tokens = new List<string>();
      var termOccurences = termset.ToList();
      termOccurences.Sort((TerminalOccurence a, TerminalOccurence b) => a.CompareTo(b));
      for (var i = 0; i < termOccurences.Count; i++) {
        var termOccurence = termOccurences[i];
        string result;
        if (termOccurence.getCheckingMethod() == null) {
          result = ("tokenType == " + Options.GetTokenTypeInterfaceFqName() + "." + termOccurence.getTerminal().GetElementType());
        }
        else {
          result = ("expect" + termOccurence.getCheckingMethod() + "()");
        }
        if (!(i == termOccurences.Count - 1))
          result += "\n||";
        tokens.Add(result);
      }
      context.Put("tokens", tokens);
      return printer.ExpandTemplateToString("Grammar.TermSetCheck", context);
    }

    /// <summary>
    /// The NodeSet builds the bitset text; checkEof reaches the template as "yes" or "no".
    /// </summary>
    private String GenerateTermSetCheckUsingBitset(HashSet<TerminalOccurence> termset, CodeWriter printer, bool checkEof) {
      var context = new VelocityContext();
      var bitset = GetNodeSet().GenerateTokenBitset(printer, termset);

      context.Put("checkEOF", checkEof ? "yes" : "no");
      context.Put("bitset", bitset);
      return printer.ExpandTemplateToString("Grammar.BitsetTermSetCheck", context);
    }

    /// <summary>
    /// Counts the occurrences that have no checking method.
    /// </summary>
    private int noSpecialCheckingTerminals(HashSet<TerminalOccurence> termset) {
      var result = 0;
      foreach (var termOccurence in termset) {
        if (termOccurence.getCheckingMethod() == null)
          result++;
      }
      return result;
    }

    /// <summary>
    /// Collects distinct derivations; the set removes duplicates through Derivation's value
    /// equality.
    /// </summary>
    public class DerivationInfo {
      public DerivationInfo() {
        Paths = new HashSet<Derivation>();
      }
      private HashSet<Derivation> Paths { get; set; }

      /// <summary>
      /// The stack enumerates from the top, where the edge nearest the root was pushed last, so
      /// walking indexes from 0 up visits edges from the root toward the target. Once a multiple
      /// rule is passed, every later entry is marked multiple; private and interface nonterminals
      /// are left out.
      /// </summary>
      public void AddPath(Stack<GrammarEdge> path) {
        var list = new List<Derivation.DerivationEntry>();

        var multiple = false;
        // Every node on the path is either a Nonterminal or a Rule, since anything else fails the
        // cast.
        for (var i = 0; i < path.Count(); i++) {
          var node = path.ElementAt(i).getStart();
          if (node is Nonterminal) {
            var nt = (Nonterminal) node;
            if (!nt.IsPrivate && !nt.IsInterface) {
              list.Add(new Derivation.DerivationEntry(nt, multiple));
            }
          } else {
            var rule = (Rule) node;
            if (rule.isMultiple())
              multiple = true;
          }
        }
        Paths.Add(new Derivation(list));
      }
    }

    /// <summary>
    /// A list of entries with value equality, so identical derivations found along different edge
    /// sequences count once in DerivationInfo.
    /// </summary>
    public class Derivation {
      public Derivation(List<DerivationEntry> path) {
        Path = path;
      }
      private List<DerivationEntry> Path { get; set; }

      /// <summary>
      /// Lengths are compared first, so the lockstep walk covers every entry of both lists.
      /// </summary>
      public override bool Equals(object o) {
        if (o == null || !(o is Derivation))
          return false;
        var other = (Derivation) o;
        if (other.Count != Count)
          return false;
        var enumerator1 = Path.GetEnumerator();
        var enumerator2 = other.Path.GetEnumerator();
        while (enumerator1.MoveNext() && enumerator2.MoveNext()) {
          DerivationEntry entry1 = enumerator1.Current;
          DerivationEntry entry2 = enumerator2.Current;

          if (!entry1.Equals(entry2))
            return false;
        }
        return true;
      }

      int Count {
        get { return Path.Count; }
      }

      /// <summary>
      /// Combines entry hashes in order with multiplier 29, so the same entries in a different
      /// order usually hash differently.
      /// </summary>
      public override int GetHashCode() {
        var result = 0;
        foreach (var entry in Path)
          result = 29 * result + entry.GetHashCode();
        return result;
      }

      /// <summary>
      /// Nonterminal compared by reference plus the multiple flag; the same nonterminal reached
      /// before and after a multiple rule gives two different entries.
      /// </summary>
      public class DerivationEntry {
        private readonly bool myIsMultiple;
        private readonly Nonterminal myNonterminal;

        public DerivationEntry(Nonterminal nt, bool isMultiple) {
          myNonterminal = nt;
          myIsMultiple = isMultiple;
        }

        public override bool Equals(object o) {
          if (o == null || !(o is DerivationEntry))
            return false;
          var entry = (DerivationEntry) o;
          return entry.myNonterminal == myNonterminal && entry.myIsMultiple == myIsMultiple;
        }

        public override int GetHashCode() {
          var result = myNonterminal.GetHashCode();
          result = 29 * result + (myIsMultiple ? 1 : 0);
          return result;
        }
      }
    }

    /// <summary>
    /// Walks in-edges backward from the target and records one derivation for each route that
    /// reaches a node without in-edges.
    /// </summary>
    public DerivationInfo FindAllDerivations(GrammarNode to) {
      var result = new DerivationInfo();
      new DerivationFinder(to, result).FindAllDerivations();
      return result;
    }
    /// <summary>
    /// Depth-first backward search. Inner pushes an edge, recurses and pops, so myCurrPath always
    /// holds the chain of edges from the target upward. An edge already on that chain is not taken
    /// again, which ends cycles. A route is recorded only when it reaches a node with no in-edges;
    /// when every in-edge of a node is already on the chain, the route is dropped.
    /// </summary>
    class DerivationFinder {
      private readonly DerivationInfo myDerivationInfo;
      private readonly Stack<GrammarEdge> myCurrPath = new Stack<GrammarEdge>();
      private readonly GrammarNode myTarget;

      public DerivationFinder(GrammarNode target, DerivationInfo di) {
        myTarget = target;
        myDerivationInfo = di;
      }

      void Inner(GrammarEdge edge) {
        myCurrPath.Push(edge);
        FindAllDerivations(edge);
        myCurrPath.Pop();
      }

      public void FindAllDerivations() {
        foreach (var inEdge in myTarget.GetInEdges())
          Inner(inEdge);
      }
      private void FindAllDerivations(GrammarEdge currEdge) {
        var curr = currEdge.getStart();
        var inEdges = curr.GetInEdges();

        if (!inEdges.Any()) {
          myDerivationInfo.AddPath(myCurrPath);
        }
        else {
          foreach (var edge in inEdges) {
            if (!myCurrPath.Contains(edge)) {
              Inner(edge);
            }
          }
        }
      }
    }

    /// <summary>
    /// A list of elements plus a direction flag. Reversal is expressed by the flag, not by
    /// reordering the list, so LastElement and Split read the flag to decide which end counts as
    /// last.
    /// </summary>
    public class Path {
      private readonly bool myIsLeftToRight;

      public Path(List<PathElem> path, bool isLeftToRight) {
        PathElements = path;
        myIsLeftToRight = isLeftToRight;
      }

      public Path(PathElem pathElem) {
        PathElements = new List<PathElem>();
        PathElements.Add(pathElem);
        myIsLeftToRight = true;
      }

      public List<PathElem> PathElements { get; private set; }

      /// <summary>
      /// Copies the list and flips the direction; the elements keep their stored order.
      /// </summary>
      public Path Invert() {
        var copiedPathElements = new List<PathElem>(PathElements);
        return new Path(copiedPathElements, !myIsLeftToRight);
      }

      public override String ToString() {
        StringBuilder sb = new StringBuilder();
        sb.Append("<");
        bool isFirst = true;
        foreach (var pathElem in PathElements) {
          if (!isFirst) 
            sb.Append(",");
          sb.Append(pathElem);
          isFirst = false;
        }
        sb.Append(">");
        return sb.ToString();
      }
      /// <summary>
      /// Walks the elements in the path's direction, putting them in the first subpath until an
      /// element repeats the previous element's nonterminal, which marks where the path turns; that
      /// element and all after it go in the second. Left to right only, a first element whose
      /// nonterminal equals startNonterminal sends everything to the second. Example:
      /// &lt;A:x,B:y,B:z,C:w&gt; left to right with a different start gives &lt;A:x,B:y&gt; and
      /// &lt;B:z,C:w&gt;. Right to left, both lists are built in reverse order. An empty path
      /// returns itself with a null second part.
      /// </summary>
      public Tuple<Path, Path> Split(Nonterminal startNonterminal) {
        if (!PathElements.Any()) return new Tuple<Path, Path>(this, null);

        Nonterminal prevNonterminal = null;
        var firstSubpath = new List<PathElem>();
        var secondSubpath = new List<PathElem>();
        var first = true;

        if (myIsLeftToRight) {
          var firstElem = PathElements[0];

          if (firstElem.Nonterminal.Equals(startNonterminal))
            first = false;
          for (var i = 0; i < PathElements.Count; i++) {
            var elem = PathElements[i];
            if (elem.Nonterminal.Equals(prevNonterminal))
              first = false;
            if (first)
              firstSubpath.Add(elem);
            else
              secondSubpath.Add(elem);
            prevNonterminal = elem.Nonterminal;
          }
        }
        else {
          for (var i = PathElements.Count - 1; i >= 0; i--) {
            var elem = PathElements[i];
            if (elem.Nonterminal.Equals(prevNonterminal))
              first = false;
            if (first)
              firstSubpath.Add(elem);
            else
              secondSubpath.Add(elem);
            prevNonterminal = elem.Nonterminal;
          }
        }

        return new Tuple<Path, Path>(new Path(firstSubpath, myIsLeftToRight), new Path(secondSubpath, myIsLeftToRight));
      }

      /// <summary>
      /// Throws on an empty path, because both branches index the list.
      /// </summary>
      public PathElem LastElement {
        get {
          if (myIsLeftToRight)
            return PathElements[PathElements.Count - 1];
          return PathElements[0];
        }
      }

      public PathElem[] GetPathAsArray() {
        return PathElements.ToArray();
      }
    }

    /// <summary>
    /// One step of a path: a nonterminal and the constant name of a child role in it, printed as
    /// "Name:role".
    /// </summary>
    public class PathElem {
      private readonly String myChildRole;
      private readonly Nonterminal myNonterminal;

      public PathElem(Nonterminal nt, String childRole) {
        myNonterminal = nt;
        myChildRole = childRole;
      }

      public Nonterminal Nonterminal {
        get { return myNonterminal; }
      }

      public String ChildRole {
        get { return myChildRole; }
      }

      public override String ToString() {
        return myNonterminal.Name + ":" + myChildRole;
      }
    }

    /// <summary>
    /// An empty path is valid. The path starts top-down only when the first element is the start
    /// nonterminal itself and the start has a role with that name; otherwise it starts bottom-up,
    /// with the start as the child reached first. Any failure adds one general error about the
    /// whole path on top of the specific errors.
    /// </summary>
    public static void ValidatePath(Nonterminal startNonterminal, Path path, Diagnostics diagnostics) {
      Nonterminal prevNt = null;
      Nonterminal prev = null;
      if (!path.PathElements.Any()) return;
      var firstElem = path.PathElements.First();

      var isUp = true;
      var firstRole = startNonterminal.GetRoleByConstantName(firstElem.ChildRole);
      if (firstRole != null)
      {
        if (startNonterminal.Equals(firstElem.Nonterminal))
          isUp = false;
      }

      if (isUp)
        prev = startNonterminal;

      var pathAsArray = path.GetPathAsArray();
      var isValid = ValidatePath(diagnostics, pathAsArray, prevNt, isUp, prev);

      if (isValid) {
        return;
      }
      else {
        diagnostics.addError(startNonterminal,
                             "Path " + path + " declared in nonterminal " + startNonterminal.Name + " is invalid");
      }
    }

    /// <summary>
    /// Going up, an element needs a role whose nonterminal is a super-nonterminal of the child just
    /// left. An element repeating the previous element's nonterminal turns the walk downward for
    /// good, as in Split. Going down, a role must be a super-nonterminal of the next element's
    /// nonterminal, and the last element accepts the first matching role. Example: start S, path
    /// &lt;P:r,P:s&gt;: P needs a role r typed as a super of S, then the repeated P turns down, and
    /// s is accepted as the last step.
    /// </summary>
    private static bool ValidatePath(Diagnostics diagnostics, PathElem[] pathAsArray, Nonterminal prevNt, bool currDirectionUp, Nonterminal prev) {
      for (var i = 0; i < pathAsArray.Length; i++) {
        var pathElem = pathAsArray[i];
        var currNonterminal = pathElem.Nonterminal;
        if (currNonterminal == null) {
          return false;
        }
        if (prevNt != null && prevNt.Equals(currNonterminal)) {
          currDirectionUp = false;
          prev = null;
        }
        Role nextRole = null;
        List<Role> list = currNonterminal.GetRolesByConstantName(pathElem.ChildRole);
        // A role name missing from the nonterminal fails at once, in either direction.
        if (!list.Any()) {
          diagnostics.addError("Can't find role " + StringUtil.Quote(pathElem.ChildRole) + " in nonterminal " + StringUtil.Quote(currNonterminal.Name));
          return false;
        }

        foreach (var role in list) {
          var roleNt = role.getNonterminal();
          if (currDirectionUp) {
            if (roleNt == null)
              continue;
            if (roleNt.IsSuperNonterminalFor(prev)) {
              nextRole = role;
              break;
            }
          }
          else {
            if (i < pathAsArray.Length - 1) {
              var nextPathElem = pathAsArray[i + 1];
              if (roleNt == null) {
                diagnostics.addError(role.Rule,
                                   "Can't find nonterminal used in role " + StringUtil.Quote(role.ConstantName));
                // Leaving the loop with no role selected falls through to the failure branch
                // below, which adds a second error for the same step.
                break;
              }
              if (roleNt.IsSuperNonterminalFor(nextPathElem.Nonterminal)) {
                nextRole = role;
                break;
              }
            }
            else {
              nextRole = role;
              break;
            }
          }

        }
        if (nextRole == null) {
          if (currDirectionUp) {
            diagnostics.addError(
              "Can't find child role " + StringUtil.Quote(pathElem.ChildRole) + " in nonterminal " +
              StringUtil.Quote(currNonterminal.Name) + ". The type of this role must be c super-type for nonterminal " +
              StringUtil.Quote(prev.Name) + " on bottom-up path");
          }
          else {
            if (i < pathAsArray.Length - 1) {
              var nextPathElem = pathAsArray[i + 1];
              diagnostics.addError(
                "Can't find child role " + StringUtil.Quote(pathElem.ChildRole) + " in nonterminal " +
                StringUtil.Quote(currNonterminal.Name) + ". The type of this role must be super-type for nonterminal " +
                StringUtil.Quote(nextPathElem.Nonterminal.Name) + " on top-down path");
            }
          }
          return false;
        }
        // Going up, the next check is against the current nonterminal as a child; going down, it
        // is against the type of the role just taken.
        var nextNt = nextRole.getNonterminal();
        if (currDirectionUp)
          prev = currNonterminal;
        else
          prev = nextNt;
        prevNt = currNonterminal;
      }
      return true;
    }

    /// <summary>
    /// On a target without test support, only an error is recorded and the writer stays open;
    /// otherwise the writer is closed once the template is expanded. roottypes holds the non-empty
    /// root element class names, shortened, undecorated and with duplicates removed.
    /// </summary>
    public void GenerateTests(CodeWriter writer) {
      if (!TargetLanguage.getTargetLanguageInfo().isTestsGenerationSupported()) {
        myDiagnostics.addError("Tests generation" + myDiagnostics.getUnsupportedSuffix());
        return;
      }

      var context = new VelocityContext();
      var testList = new List<String>();
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsPrivate || nonterminal.IsAuxiliary()
            || nonterminal.IsNoInterface)
          continue;
        testList.Add(nonterminal.GenerateTest(writer));
      }
      context.Put("testlist", testList);
      context.Put("roottypes", new[] { EnvironmentNames.PsiElementClassFQName, EnvironmentNames.SemanticPsiElementClassFqName }
                                 .Where(name => name != "")
                                 .Select(name => EnvironmentNames.UndecorateInterfaceName(EnvironmentNames.GetShortName(name)))
                                 .Distinct().ToList());
      context.Put("stubpackage", Options.PsiStubsPackageName);

      writer.ExpandTemplate("Test", context);
      writer.Close();
    }

    /// <summary>
    /// Messages are added only by the helper's syntax error generation, so this emits only those
    /// messages already produced by earlier parser generation.
    /// </summary>
    public void GenerateErrorMessages(CodeWriter writer) {
      var context = new VelocityContext();
      context.Put("package", Options.ParserPackage);
      context.Put("messages", myErrorMessages);
      writer.ExpandTemplate("Grammar.ErrorMessages", context);
    }

    /// <summary>
    /// Passes the dictionary's values, not the sorted list, to the NodeSet.
    /// </summary>
    public void AddAllFirstBitsets(CodeWriter writer) {
      GetNodeSet().AddAllFirstBitsets(writer, myNonTerminals.Values);
    }

    /// <summary>
    /// Private, auxiliary and interface nonterminals contribute no parent creators; each other
    /// nonterminal may contribute several.
    /// </summary>
    public void GenerateParentFactory(CodeWriter writer) {
      var context = new VelocityContext();
      var creators = new List<String>();
      foreach (var nonterminal in GetNonterminals()) {
        if (nonterminal.IsPrivate || nonterminal.IsAuxiliary() || nonterminal.IsInterface) continue;
        creators.addAll(nonterminal.GenerateParentCreators(writer));
      }
      context.Put("creators", creators);
      context.Put("stubpackage", Options.PsiStubsPackageName);
      writer.ExpandTemplate("ParentFactory", context);
    }

    /// <summary>
    /// Callbacks used while nonterminals generate parser code; through the enclosing grammar they
    /// write to the expected-symbol set and the error message list.
    /// </summary>
    private class GrammarGeneratorHelper : IGeneratorHelper {
      /// <summary>
      /// A syntax error with one or two expected symbols sets the resource message's "expected"
      /// flag to yes; more or none leaves it empty.
      /// </summary>
      private const int MAX_EXPECTED_SYMBOLS = 2;
      private readonly Grammar myGrammar;

      public GrammarGeneratorHelper(Grammar grammar) {
        myGrammar = grammar;
      }

      /// <summary>
      /// The first call caches the expansion in a static, so later calls ignore their printer
      /// argument.
      /// </summary>
      public String GenerateGetTokenType(CodeWriter printer) {
        if (ourGetTokenType == null) {
          var context = new VelocityContext();
          ourGetTokenType = printer.ExpandTemplateToString("GetTokenType", context);
        }

        return ourGetTokenType;
      }

      /// <summary>
      /// Lookahead checks pass true for the EOF flag; follow checks below pass false.
      /// </summary>
      public String GenerateLookaheadCheck(HashSet<TerminalOccurence> first, CodeWriter printer) {
        return myGrammar.GenerateTermSetCheck(first, printer, true);
      }

      /// <summary>
      /// "follow" says whether the set has any members; "contextfollow" is "yes" or an empty
      /// string.
      /// </summary>
      public String GenerateNotInFollowCheck(HashSet<TerminalOccurence> follow, CodeWriter printer, bool withContextFollow) {
        var context = new VelocityContext();
        context.Put("follow", follow.Any() ? "yes" : "no");
        context.Put("followcheck", myGrammar.GenerateTermSetCheck(follow, printer, false));
        context.Put("contextfollow", withContextFollow ? "yes" : "");

        return printer.ExpandTemplateToString("Grammar.NotInFollowCheck", context);
      }

      /// <summary>
      /// Without a special check the match template gets the token type interface, the terminal's
      /// constant and its escaped, quoted error text; with one, only the check name is passed.
      /// </summary>
      public String GenerateMatch(Terminal terminal, String specialChecking, CodeWriter printer) {
        if (specialChecking == null) {
          var context = new VelocityContext();
          context.Put("tokentype", myGrammar.Options.GetTokenTypePackageName() + "."
                                   + myGrammar.Options.TokenTypeInterfaceName);
          context.Put("termtype", terminal.GetElementType());
          context.Put("errmsg", "\"" + NonterminalUtil.EscapeStringCharacters(terminal.GetErrorMessageText(printer)) + "\"");
          return printer.ExpandTemplateToString("Grammar.Match", context);
        }
        else {
          var context = new VelocityContext();
          context.Put("specialChecking", specialChecking);
          return printer.ExpandTemplateToString("Grammar.Match.Special", context);
        }
      }

      public String GenerateSkip(CodeWriter outputStream) {
        return outputStream.ExpandTemplateToString("Grammar.Skip", null);
      }

      public String GenerateFollowsFailure(HashSet<Terminal> expectedTerminals, CodeWriter outputStream) {
        return GenerateSyntaxError("FollowsFailure", expectedTerminals, outputStream, false);
      }

      public String GenerateUnmatchedToken(HashSet<Symbol> expectedSymbols, CodeWriter outputStream, bool discardResult) {
        return GenerateSyntaxError("UnexpectedToken", expectedSymbols, outputStream, discardResult);
      }

      public String GenerateNonterminalParserName(Nonterminal nt, CodeWriter printer) {
        return nt.GetParserFunctionName();
      }

      /// <summary>
      /// With null expected symbols the message is "Unexpected token". Otherwise the symbols' error
      /// texts are sorted and joined with " or " before " expected", e.g. "')'" and "identifier"
      /// give "')' or identifier expected", and an empty set gives just " expected". When the
      /// target supports resources, a resource entry is also built from the comma-joined list, and
      /// its id is the message list's current count, so ids run 0, 1, 2 in generation order. The
      /// same id goes into the syntax error context.
      /// </summary>
      private String GenerateSyntaxError(String exceptionName, IEnumerable<Symbol> expectedSymbols,
                                         CodeWriter outputStream, bool discardResult) {
        VelocityContext context = new VelocityContext();
        context.Put("discardResult", discardResult ? "yes" : "");
        context.Put("exception", exceptionName);
        var errorMessageStringBuilder = new StringBuilder();
        if (expectedSymbols != null) {
          myGrammar.myAllExpectedSymbols.addAll(expectedSymbols);
          var errorMessages = new List<string>();
          foreach (var symbol in expectedSymbols) {
            errorMessages.Add(symbol.GetErrorMessageText(outputStream));
          }

          errorMessages.Sort((string a, string b) => a.CompareTo(b));

          for (var i = 0; i < errorMessages.Count; i++) {
            string symbol = errorMessages[i];
            errorMessageStringBuilder.Append(symbol);
            if (!(i == errorMessages.Count - 1)) {
              errorMessageStringBuilder.Append(" or ");
            }
          }
          errorMessageStringBuilder.Append(" expected");
          if (TargetLanguage.getTargetLanguageInfo().areResourcesSupported()) {
            var messageContext = new VelocityContext();
            var sb2 = new StringBuilder();
            for (var i = 0; i < errorMessages.Count; i++) {
              string symbol = errorMessages[i];
              sb2.Append(symbol);
              if (!(i == errorMessages.Count - 1)) {
                sb2.Append(",");
              }
            }
            messageContext.Put("expectedSymbols", sb2);
            messageContext.Put("expected", errorMessages.Count > 0 && errorMessages.Count() <= MAX_EXPECTED_SYMBOLS ? "yes" : "");

            var messageId = myGrammar.myErrorMessages.Count.ToString();
            messageContext.Put("id", messageId);
            context.Put("id", messageId);

            messageContext.Put("parserMessages", myGrammar.Options.ParserMessagesClass);
            myGrammar.myErrorMessages.Add(outputStream.ExpandTemplateToString("Parser.GetErrorMessage", messageContext));
          }
        }
        else {
          errorMessageStringBuilder.Append("Unexpected token");
        }

        context.Put("errmsg", errorMessageStringBuilder.ToString());

        return outputStream.ExpandTemplateToString("Grammar.SyntaxError", context);
      }
    }

    /// <summary>
    /// Identity is the variable name derived from the type: Equals, GetHashCode and CompareTo all
    /// use it, so two types with the same variable name count as one.
    /// </summary>
    private class EmptyArray : IComparable {
      private readonly string myName;
      private readonly INamedValueType myType;

      public EmptyArray(INamedValueType type) {
        myType = type;
        myName = NamedValueTypeUtil.GetVariableName(myType);
      }

      /// <summary>
      /// Casts without a check, so comparing with anything other than an EmptyArray throws
      /// InvalidCastException.
      /// </summary>
      public int CompareTo(object o) {
        EmptyArray other = (EmptyArray) o;
        return GetName().CompareTo(other.GetName());
      }

      public string GetName() {
        return myName;
      }

      public string GetTypeText() {
        return myType.GetGeneratedText();
      }

      public override bool Equals(object o) {
        if (this == o) return true;
        if (o == null || GetType() != o.GetType()) return false;

        EmptyArray that = (EmptyArray) o;

        if (!myName.Equals(that.myName)) return false;

        return true;
      }

      public override int GetHashCode() {
        return myName.GetHashCode();
      }

      public override string ToString() {
        return "EmptyArray:" + myName;
      }
    }

    /// <summary>
    /// Collects a type for every non-private, non-auxiliary nonterminal, plus its semantic type
    /// where it has a semantic interface, then the token, source root and semantic root types. The
    /// set merges entries that share a variable name, and sorting by name keeps the output order
    /// stable.
    /// </summary>
    public void GenerateEmptyArrays(CodeWriter writer) {
      var context = new VelocityContext();
      var emptyArrayList = new List<EmptyArray>();

      context.Put("stubpackage", Options.PsiInterfacePackageName);

      foreach (var nt in GetNonterminals()) {
        if (nt.IsPrivate || nt.IsAuxiliary())
          continue;

        var type = NonterminalNamedValueType.createTypeForSymbol(nt, false);
        emptyArrayList.Add(new EmptyArray(type));

        if (nt.HasSemanticInterface()) {
          var semanticType = NonterminalNamedValueType.createTypeForSymbol(nt, true);
          emptyArrayList.Add(new EmptyArray(semanticType));
        }
      }
      emptyArrayList.Add(new EmptyArray(TerminalNamedValueType.TOKEN_TYPE));
      emptyArrayList.Add(new EmptyArray(NamedValueTypeConsts.SOURCE_ROOT_TYPE));
      emptyArrayList.Add(new EmptyArray(NamedValueTypeConsts.SEMANTIC_ROOT_TYPE));

      var allDifferentTypes = new HashSet<EmptyArray>(emptyArrayList);
      var emptyArrays = new List<EmptyArray>(allDifferentTypes);
      emptyArrays.Sort((EmptyArray a, EmptyArray b) => a.CompareTo(b));

      context.Put("arrays", emptyArrays);

      writer.ExpandTemplate("EmptyArrays", context);
    }
  }
}
