/*
 * Turns command-line arguments into a dictionary of options. An argument starting with "-" is a
 * key, including its dash, and the next argument becomes its value unless it also starts with "-".
 */
using System.Collections.Generic;

namespace MediaAssistant.Utility
{
    class CommandLineParser
    {
        public IReadOnlyDictionary<string, string> Options { get; }

        public CommandLineParser(string[] args)
        {
            this.Options = Parse(args);
        }

        /// <summary>
        /// Example: -a 1 x -b -c 2 gives -a=1, -b=null, -c=2. Here x is skipped, being neither an
        /// option nor directly after one. A repeated key keeps its last value, keys are
        /// case-sensitive, and null or empty args give an empty dictionary.
        /// </summary>
        static Dictionary<string, string> Parse(string[] args)
        {
            var dict = new Dictionary<string, string>();
            if (args == null || args.Length == 0)
                return dict;

            int i = 0;

            do
            {
                var key = args[i++];

                if (!IsOption(key))
                    continue;

                string value = null;
                if (i < args.Length && !IsOption(args[i]))
                    value = args[i++];

                dict[key] = value;
            }
            while (i < args.Length);
            return dict;
        }

        static bool IsOption(string value)
        {
            return value.StartsWith("-");
        }
    }
}
