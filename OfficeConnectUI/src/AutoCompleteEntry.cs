/*
 * Holds one autocomplete candidate: the text shown in the drop-down and put into the field on
 * selection, plus the keywords it is matched against.
 */
namespace OfficeConnectUI
{
    public class AutoCompleteEntry
    {
        string[] arrkeywordStrings = null;
        string displayString = null;
        public string[] KeywordStrings
        {
            get
            {
                // The display name becomes the only keyword just when no array is stored. Calling
                // the constructor with no keywords stores an empty array, not null, so that case
                // has no keywords.
                if (arrkeywordStrings == null)
                {
                    // Cached after the first read, so a later DisplayName change does not alter
                    // it.
                    arrkeywordStrings = new string[] { displayString };
                }
                return arrkeywordStrings;
            }
        }
        public string DisplayName
        {
            get { return displayString; }
            set 
            { 
                displayString = value; 
            }
        }

        // This is one of the items we can potentially add to
        // the list of autocomplete choices if it matches the currently
        // typed text.
        // name: The string that is displayed in the autocomplete drop-down
        // keywords: The list of strings that we want to match against to
        // decide whether this item should be added to the drop-down.
        public AutoCompleteEntry(string name, params string[] keywords)
        {
            displayString = name;
            arrkeywordStrings = keywords;
        }

        // This is the string used to populate the edit field
        // once an item is selected from the drop-down
        public override string ToString()
        {
            return displayString;
        }
    }
} 
