/*
 * Wraps another IGeneratorHelper and passes each generation call on to it unchanged, returning
 * whatever code string the wrapped helper produces. Every method is virtual, so a subclass can
 * override only the fragments it needs to change and inherit the rest from the wrapped helper.
 */
using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Rules;
// MelbeTra disable once RedundantUsingDirective

namespace JetBrains.MelbeTra.PsiGen.Generator
{
    public class DelegatingGeneratorHelper : IGeneratorHelper
    {
        /// <summary>
        /// The wrapped helper, fixed at construction. There is no null check, so a null here
        /// surfaces only on the first forwarded call.
        /// </summary>
        private readonly IGeneratorHelper myDelegate;

        /// <summary>
        /// The instance given is stored as is, so later changes to its state show through this
        /// wrapper.
        /// </summary>
        public DelegatingGeneratorHelper(IGeneratorHelper d)
        {
            myDelegate = d;
        }

        public virtual string GenerateGetTokenType(CodeWriter printer)
        {
            return myDelegate.GenerateGetTokenType(printer);
        }

        public virtual string GenerateLookaheadCheck(HashSet<TerminalOccurence> first, CodeWriter printer)
        {
            return myDelegate.GenerateLookaheadCheck(first, printer);
        }

        /// <summary>
        /// withContextFollow is passed through without being interpreted here, so its meaning
        /// belongs entirely to the wrapped helper.
        /// </summary>
        public virtual string GenerateNotInFollowCheck(HashSet<TerminalOccurence> follow, CodeWriter printer, bool withContextFollow)
        {
            return myDelegate.GenerateNotInFollowCheck(follow, printer, withContextFollow);
        }

        public virtual string GenerateMatch(Terminal terminal, string specialChecking, CodeWriter outputStream)
        {
            return myDelegate.GenerateMatch(terminal, specialChecking, outputStream);
        }

        public virtual string GenerateSkip(CodeWriter outputStream)
        {
            return myDelegate.GenerateSkip(outputStream);
        }

        public virtual string GenerateUnmatchedToken(HashSet<Symbol> expectedTerminals, CodeWriter outputStream, bool discardResult)
        {
            return myDelegate.GenerateUnmatchedToken(expectedTerminals, outputStream, discardResult);
        }

        public virtual string GenerateFollowsFailure(HashSet<Terminal> expectedTerminals, CodeWriter outputStream)
        {
            return myDelegate.GenerateFollowsFailure(expectedTerminals, outputStream);
        }

        public virtual string GenerateNonterminalParserName(Nonterminal nt, CodeWriter printer)
        {
            return myDelegate.GenerateNonterminalParserName(nt, printer);
        }
    }
}
