/*
 * Each method returns a parser code fragment as text, and every one gets a CodeWriter, so
 * fragments can come from expanded templates; rules splice these strings into the parse function
 * they build.
 */
using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  /// <summary>
  /// Produces the parser code fragments that rules splice into a parse function.
  /// </summary>
  public interface IGeneratorHelper
  {
    string GenerateGetTokenType(CodeWriter printer);

    string GenerateLookaheadCheck(HashSet<TerminalOccurence> first, CodeWriter printer);

    string GenerateNotInFollowCheck(HashSet<TerminalOccurence> follow, CodeWriter printer, bool withContextFollow);

    string GenerateMatch(Terminal terminal, string specialChecking, CodeWriter outputStream);

    string GenerateSkip(CodeWriter outputStream);

    string GenerateUnmatchedToken(HashSet<Symbol> expectedTerminals, CodeWriter outputStream, bool discardResult);

    string GenerateFollowsFailure(HashSet<Terminal> expectedTerminals, CodeWriter outputStream);

    /// <summary>
    /// The function name a call to nt's parser uses; the level helper overrides only this to route
    /// the multilevel nonterminal elsewhere.
    /// </summary>
    string GenerateNonterminalParserName(Nonterminal nt, CodeWriter printer);
  }
}
