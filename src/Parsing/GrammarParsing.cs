/*
 * Turns grammar text into a Grammar object. A GrammarLexer and a GrammarParser read the text, and
 * the result is preprocessed. Lexer and syntax failures are written to Program.ErrorWriter as
 * compiler-style messages instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using antlr;
using Error = JetBrains.MelbeTra.PsiGen.Diagnostics.Error;

namespace JetBrains.MelbeTra.PsiGen.Parsing
{
    public static class GrammarParsing
    {

        /// <summary>
        /// Returns null when grammar() throws one of the two caught exceptions. If grammar()
        /// succeeds and Preprocess throws one of them, the unpreprocessed Grammar is returned
        /// anyway. Other exception types propagate to the caller.
        /// </summary>
        private static Grammar Parse(TextReader r)
        {
            GrammarLexer lexer = new GrammarLexer(r);
            GrammarParser parser = new GrammarParser(lexer);
            Grammar g = null;

            try
            {
                g = parser.grammar();
                g.Preprocess();
            }
            catch (TokenStreamException streamException)
            {
                int line = ExtractLineNumber(streamException);
                string errmsg = Program.GetCscMessage(new Error(line, "Lexer error during grammar parsing, details:" + streamException));
                Program.ErrorWriter.WriteLine(errmsg);
            }
            catch (RecognitionException recognitionException)
            {
                int line = ExtractLineNumber(recognitionException);
                string errmsg = Program.GetCscMessage(new Error(line, "Syntax error during grammar parsing, details:" + recognitionException));
                Program.ErrorWriter.WriteLine(errmsg);
            }
            return g;
        }

        public static Grammar Parse(string s)
        {
            Grammar g = Parse(new StringReader(s));
            // This call runs even when parsing returned null.
            NamedValueTypeConsts.InitValuesConsts();
            return g;
        }

        private static int ExtractLineNumber(ANTLRException e)
        {
            String msg = e + "";
            int line = 0;
            if (msg.StartsWith("line "))
            {
                // strip prefix of "line"
                String numStr = msg.Substring(5);
                int colon = numStr.IndexOf(':');
                try
                {
                    line = int.Parse(numStr.Substring(0, colon));
                }
                catch (Exception)
                {
                }
            }
            return line;
        }
    }
}
