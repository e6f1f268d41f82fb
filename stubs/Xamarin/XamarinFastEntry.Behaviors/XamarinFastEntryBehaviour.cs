// Stand-in for the XamarinFastEntry.Behaviors library: formats what is typed into an entry by a mask.
using System.Text;
using Xamarin.Forms;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// In the mask '#' takes one digit and every other character is written as it stands, before
    /// the digit that follows it. Whatever is typed, the entry keeps its digits laid into the
    /// mask, so "4111111111111111" under "####-####-####-####" reads "4111-1111-1111-1111";
    /// digits past the mask are dropped, and the text is cut to MaxLength when that is above 0.
    /// Without a mask only MaxLength applies.
    /// </summary>
    public class XamarinFastEntryBehaviour : Behavior<Entry>
    {
        public string Mask { get; set; }

        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            string text = Format(e.NewTextValue);
            if (text != e.NewTextValue)
            {
                entry.Text = text;
            }
        }

        private string Format(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (!string.IsNullOrEmpty(Mask))
            {
                var digits = new StringBuilder();
                foreach (char c in text)
                {
                    if (char.IsDigit(c))
                    {
                        digits.Append(c);
                    }
                }

                var formatted = new StringBuilder();
                int next = 0;
                foreach (char m in Mask)
                {
                    if (next == digits.Length)
                    {
                        break;
                    }

                    formatted.Append(m == '#' ? digits[next++] : m);
                }

                text = formatted.ToString();
            }

            if (MaxLength > 0 && text.Length > MaxLength)
            {
                text = text.Substring(0, MaxLength);
            }

            return text;
        }
    }
}
