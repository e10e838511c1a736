using System;
using System.Globalization;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace CFEthNetworkUiWpf
{
    // Converts an identifier rule e.g. ^\w{1,16}$ or ^cf_\d_d_\d$ to an input mask
    // to be used in the textboxes for the identifier properties
    [ValueConversion(typeof(string), typeof(string))]
    sealed class IdentifierRuleToInputMaskConverter : IValueConverter
    {
        // Default input mask, when it's not possible to determine how to convert the input rule
        private const string sDefaultMask = @"^\w{0,16}$";
        // Matcher at the start of the string: one or more letters followed by a "_".
        private const string sIdentifierPrefixPattern = @"^[a-zA-Z]+_";
        // Matcher for digit tokens (\d) and digit ranges
        private static readonly Regex sDigitRgx = new Regex(@"(\[\d-\d\])|(\\d)");

        /// <summary>
        /// Output is always a regex string: anchors stripped from the rule, prefix kept, every
        /// digit token \d or range like [0-9] made optional. Example: ^cf_\d_d_\d$ gives
        /// ^cf_\d?_d_\d?$, so a partly typed value still matches.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be an string");
            }

            // A non-string value throws InvalidCastException here, and null throws on the Replace
            // below.
            string lRule = (string)value;
            // Anchors are removed so the prefix pattern can match at the real start and are added
            // back once around the whole mask.
            lRule = lRule.Replace("^", "");
            lRule = lRule.Replace("$", "");

            // Extract the identifier prefix if there is one
            string lPrefix = Regex.Match(lRule, sIdentifierPrefixPattern).Value;

            // Obtain the other part, which should be in format \d_d_\d
            string lOthers = Regex.Replace(lRule, sIdentifierPrefixPattern, "");
            // Convert any digit or digit range into an optional digit pattern
            lOthers = sDigitRgx.Replace(lOthers, @"\d?");

            string lMask;

            // Without both a letters-and-underscore prefix and a remainder the rule is not
            // understood, so the default mask is used.
            if (!string.IsNullOrEmpty(lPrefix) && !string.IsNullOrEmpty(lOthers))
            {
                lMask = "^" + lPrefix + lOthers + "$";

                // The built mask is only compiled to check its syntax; an invalid pattern falls
                // back to the default mask.
                try
                {
                    new Regex(lMask);
                }
                catch (ArgumentException)
                {
                    lMask = sDefaultMask;
                }
            }
            else
            {
                lMask = sDefaultMask;
            }

            return lMask;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This convert is going to be used only to one way bindings. It is not supported.
            throw new NotSupportedException();
        }
    }
}
