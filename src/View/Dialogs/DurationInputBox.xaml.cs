#region Using

using System.Diagnostics.CodeAnalysis;
using System.Windows;

using GenericNet.Controls;




#endregion



namespace GenericNet.View.Dialogs
{
    /// <summary>
    /// Represents a <see cref="Window"/> with durations inputs.
    /// </summary>
    [SuppressMessage ( "StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed." )]
    public partial class InputBox : Window
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InputBox"/> class.
        /// </summary>
        public InputBox(string Question)
        {
            // Named elements such as LabelQuestion are null until InitializeComponent has run, so
            // this call must come first.
            this.InitializeComponent();
            LabelQuestion.Content = Question;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the number of selected days.
        /// </summary>
        /// <value>The number of selected days.</value>
        [SuppressMessage ( "StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed." )]
        public int Days
        {
            // There is no stored value. Days, Hours and Minutes read and write their selector
            // controls directly, so any range rule is whatever the selector applies.
            get
            {
                return this.DaysSelector.Number;
            }

            set
            {
                this.DaysSelector.Number = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of selected hours.
        /// </summary>
        /// <value>The number of selected hours.</value>
        [SuppressMessage ( "StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed." )]
        public int Hours
        {
            get
            {
                return this.HoursSelector.Number;
            }

            set
            {
                this.HoursSelector.Number = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of selected minutes.
        /// </summary>
        /// <value>The number of selected minutes.</value>
        [SuppressMessage ( "StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed." )]
        public int Minutes
        {
            get
            {
                return this.MinutesSelector.Number;
            }

            set
            {
                this.MinutesSelector.Number = value;
            }
        }

        #endregion

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true. Closing it
            // any other way makes ShowDialog return false.
            DialogResult = true;
        }

    }
}
