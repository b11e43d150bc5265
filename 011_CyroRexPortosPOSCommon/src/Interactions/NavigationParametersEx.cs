/*
 * Abstract base for Prism NavigationParameters subclasses, with a constructor that copies every
 * key/value pair from another NavigationParameters instance.
 */
using System;
using System.Collections.Generic;
using Prism.Regions;

// Reasoning: NavigationParameters is not sealed
namespace CyroRex.Portos.POS.Common.Interactions
{
    public abstract class NavigationParametersEx : NavigationParameters
    {
        public NavigationParametersEx() : base() { }

        public NavigationParametersEx(string query) : base(query) { }

        public NavigationParametersEx(NavigationParameters navParams)
        {
            // A null source throws instead of producing an empty parameter set.
            if (navParams is null)
                throw new ArgumentNullException(nameof(navParams));

            foreach (KeyValuePair<string, object> p in navParams)
            {
                base.Add(p.Key, p.Value);
            }
        }
    }
}
