/*
 * Initializes Velocity once per process, guarded by a static flag. A failed attempt writes a
 * message and stack trace to Program.ErrorWriter and leaves the flag false, so a later call tries
 * again.
 */
using System;
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen
{
    public class ParserGen
    {
        private static bool ourInitialized;

        public static void init()
        {
            // Passes a null template path to MyVelocity.init.
            init(null);
        }

        public static void init(string templatePath)
        {
            if (!ourInitialized)
            {
                try
                {
                    MyVelocity.init(templatePath);
                    ourInitialized = true;
                }
                catch (Exception e)
                {
                    Program.ErrorWriter.WriteLine("ParserGen: cannot initialize Velocity!");
                    Program.ErrorWriter.WriteLine(e.StackTrace);
                }
            }
        }
    }
}
