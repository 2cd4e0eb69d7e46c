/*
 * Provides a text box with a drop-down of suggestions. Typed text is matched against the keywords
 * of entries added through AddItem, and the matching entries are listed in a combo box that sits
 * under the text box. A keystroke either runs the search at once or, when DelayTime is positive,
 * starts a timer. The timer's thread-pool callback then hands the search back to the UI
 * dispatcher. Text written by code, including a picked suggestion, sets a one-shot flag so that
 * the TextChanged event it raises does not start a new search.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Timers;
using OfficeConnectUI;
using WelleRen;
using OfficeConnectUI.MSOffice;
using System.Windows.Threading;

namespace OfficeConnectUI.UserControls
{
    public partial class AutoCompleteTextBox : Canvas
    {

        /// <summary>
        /// Holds the two child visuals in draw order. The combo box is added first and the text box
        /// second, so the text box renders over it.
        /// </summary>
        VisualCollection controls;

        TextBox textBox;
        ComboBox comboBox;

        ObservableCollection<AutoCompleteEntry> autoCompletionList;

        /// <summary>
        /// This is a System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the
        /// UI thread, and OnTimedEvent must marshal back before touching any control.
        /// </summary>
        Timer keypressTimer;

        /// <summary>
        /// One-shot flag set just before code assigns textBox.Text. The next textBox_TextChanged
        /// consumes and clears it, so that change is not searched.
        /// </summary>
        bool insertText;

        public UC_Expander UC_ExpanderControl { get; set; }

        /// <summary>
        /// Milliseconds to wait before searching; the default 0 makes every keystroke search
        /// immediately.
        /// </summary>
        int delayTime;
        /// <summary>
        /// Minimum text length before a search runs. With the default 1, an emptied box closes the
        /// drop-down instead of listing every entry.
        /// </summary>
        int searchThreshold;
        private System.Data.DataTable mdtUser = new System.Data.DataTable();

        public AutoCompleteTextBox()
        {
            controls = new VisualCollection(this);
            this.InitializeComponent();

            autoCompletionList = new ObservableCollection<AutoCompleteEntry>();

            searchThreshold = 1;

            keypressTimer = new Timer();
            keypressTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            

            comboBox = new ComboBox();
            comboBox.IsSynchronizedWithCurrentItem = true;
            // Keeps Tab moving to the text box instead of stopping on the combo box underneath it.
            comboBox.IsTabStop = false;
            comboBox.SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);


            textBox = new TextBox();
            textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;




            // Order matters: GetVisualChild returns index 0 as the combo box and index 1 as the
            // text box.
            controls.Add(comboBox);
            controls.Add(textBox);
        }

        public string Text
        {
            get
            {
                return textBox.Text;
            }

            set
            {
                // Marks the next TextChanged as programmatic, so setting Text never opens the
                // suggestions.
                insertText = true;
                textBox.Text = value;
            }
        }

        public int DelayTime
        {
            get
            {
                return delayTime;
            }
            set
            {
                delayTime = value;
            }
        }

        public int Threshold
        {
            get
            {
                return searchThreshold;
            }

            set
            {
                searchThreshold = value;
            }
        }

        // Pass an entry to the AutoCompletionList
        public void AddItem(AutoCompleteEntry entry)
        {
            autoCompletionList.Add(entry);
        }

        void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection can become null, for example when TextChanged clears Items; only a real
            // pick copies text into the box.
            if (comboBox.SelectedItem != null)
            {
                insertText = true;
                ComboBoxItem item = (ComboBoxItem)comboBox.SelectedItem;
                textBox.Text = item.Content.ToString();
            }
        }



        void TextChanged()
        {
            try
            {
                // Each search rebuilds the suggestion list from scratch.
                comboBox.Items.Clear();

                if (textBox.Text.Length >= searchThreshold)
                {

                    foreach (AutoCompleteEntry item in autoCompletionList)
                    {
                        foreach (string keyword in item.KeywordStrings)
                        {
                            // Matching is a culture-aware, case-insensitive prefix test: typing
                            // "ab" matches a keyword "Abbey" but not "Cab".
                            if (keyword.StartsWith(textBox.Text, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ComboBoxItem i = new ComboBoxItem();
                                i.Content = item.ToString();
                                comboBox.Items.Add(i);
                                // One hit is enough; the break keeps an entry with several
                                // matching keywords from being listed twice.
                                break;

                            }
                        }
                    }

                    // Opens the drop-down only when at least one entry matched, and closes it
                    // otherwise.
                    comboBox.IsDropDownOpen = comboBox.HasItems;

                }
                else
                {
                    comboBox.IsDropDownOpen = false;
                }
            }
            catch { }
        }

        private delegate void TextChangedCallback();

        // Delegate function to handle timercallback on a main thread
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Stopped first because Elapsed would otherwise keep firing every interval; each
            // scheduled search runs once.
            keypressTimer.Stop();

            // Elapsed runs off the UI thread, so the search is queued on the control's dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new TextChangedCallback(TextChanged));

        }

        private void textBox_TextChanged(Object sender, TextChangedEventArgs e)
        {
            if (insertText == true)
            {
                insertText = false;
                return;
            }

            // Restart the timer
            if (delayTime > 0)
            {
                // With a positive delay, the search is deferred to OnTimedEvent instead of running
                // here.
                keypressTimer.Interval = delayTime;
                keypressTimer.Start();
            }
            else
            {
                TextChanged();
            }
        }

        /// <summary>
        /// Both children get the full arranged rectangle, so they overlap exactly and the combo
        /// box's drop-down opens under the text box.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            textBox.Arrange(new Rect(arrangeSize));
            comboBox.Arrange(new Rect(arrangeSize));
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        /// Exposes the children kept in controls so that WPF renders and hit-tests the two controls
        /// made in the constructor.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return controls.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return controls[index];

        }

        private void FillTextBox(string pstrString)
        {
            try
            {
                Connector lobjConnector;
                DataSet ldsUser = new DataSet();

                lobjConnector = new Connector(this.UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.URL);
                ldsUser = lobjConnector.SearchUsers(pstrString,UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.Cookies);



                mdtUser = ldsUser.Tables["Users"];

                if (mdtUser != null)
                {

                    UC_ExpanderControl.lbSuggestion.Items.Clear();

                    for (int cnt = 0; cnt < mdtUser.Rows.Count; cnt++)
                    {
                        UC_ExpanderControl.lbSuggestion.Visibility = System.Windows.Visibility.Visible;

                    }
                }


            }
            catch (Exception)
            {

            }
        }
    }
}
