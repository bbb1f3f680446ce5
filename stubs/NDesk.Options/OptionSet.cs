// A stand-in for NDesk.Options (OptionSet, OptionException), written for this project because no
// registry serves NDesk.Options. It does no parsing of its own: every option and argument is handed
// on to Mono.Options, NDesk.Options' successor, which takes the same prototypes ("name=", "a|b").
using System;
using System.Collections;
using System.Collections.Generic;

namespace NDesk.Options
{
    /// <summary>
    /// The options a program accepts. Filled by a collection initializer or chained Add calls;
    /// Parse runs each option's action and returns the arguments that are not options.
    /// </summary>
    public class OptionSet : IEnumerable
    {
        private readonly Mono.Options.OptionSet options = new Mono.Options.OptionSet();

        public OptionSet Add(string prototype, Action<string> action)
        {
            options.Add(prototype, action);
            return this;
        }

        public List<string> Parse(IEnumerable<string> arguments)
        {
            try
            {
                return options.Parse(arguments);
            }
            catch (Mono.Options.OptionException e)
            {
                throw new OptionException(e.Message, e.OptionName, e);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return options.GetEnumerator();
        }
    }

    /// <summary>
    /// Thrown by Parse for a bad option, such as a value missing after "--format".
    /// </summary>
    public class OptionException : Exception
    {
        public OptionException(string message, string optionName, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
