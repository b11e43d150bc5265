/*
 * Holds the six format strings that FancyDateConverter chooses between by how many days a date
 * lies from today. Each is a dependency property, so markup can set or bind it, and each defaults
 * to null, which makes the converter return an empty string for that range.
 */
using System.Windows;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class FancyDateConverterSettings : DependencyObject
    {
        /// <summary>
        /// Used for dates two or more days after today; string.Format puts the local date into its
        /// {0} placeholder.
        /// </summary>
        public static readonly DependencyProperty FutureProperty =
            DependencyProperty.Register("Future", typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string Future
        {
            get { return (string)GetValue(FutureProperty); }
            set { SetValue(FutureProperty, value); }
        }

        /// <summary>
        /// Used when the local date is exactly one day ahead of today.
        /// </summary>
        public static readonly DependencyProperty TomorrowProperty =
            DependencyProperty.Register("Tomorrow", typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string Tomorrow
        {
            get { return (string)GetValue(TomorrowProperty); }
            set { SetValue(TomorrowProperty, value); }
        }

        /// <summary>
        /// Used when the local date equals today.
        /// </summary>
        public static readonly DependencyProperty TodayProperty =
            DependencyProperty.Register("Today", typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string Today
        {
            get { return (string)GetValue(TodayProperty); }
            set { SetValue(TodayProperty, value); }
        }

        /// <summary>
        /// Used when the local date is exactly one day before today.
        /// </summary>
        public static readonly DependencyProperty YesterdayProperty =
            DependencyProperty.Register("Yesterday", typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string Yesterday
        {
            get { return (string)GetValue(YesterdayProperty); }
            set { SetValue(YesterdayProperty, value); }
        }

        /// <summary>
        /// Used for dates two, three or four days before today.
        /// </summary>
        public static readonly DependencyProperty FewDaysAgoProperty =
            DependencyProperty.Register(nameof(FewDaysAgo), typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string FewDaysAgo
        {
            get { return (string)GetValue(FewDaysAgoProperty); }
            set { SetValue(FewDaysAgoProperty, value); }
        }

        /// <summary>
        /// Used for five or more days back, including a null input, which the converter turns into
        /// the minimum date.
        /// </summary>
        public static readonly DependencyProperty PastProperty =
            DependencyProperty.Register(nameof(Past), typeof(string), typeof(FancyDateConverterSettings), new PropertyMetadata(default(string)));

        public string Past
        {
            get { return (string)GetValue(PastProperty); }
            set { SetValue(PastProperty, value); }
        }
    }
}
