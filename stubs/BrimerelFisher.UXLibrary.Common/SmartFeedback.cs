// Replaces the BrimerelFisher UX library's SmartFeedback: writes coloured entries into a flow
// document paragraph, keeping only the newest ones.
using System;
using System.Windows.Documents;
using System.Windows.Media;

namespace BrimerelFisher.UXLibrary.Common
{
    public class SmartFeedback
    {
        private readonly Paragraph _paragraph;
        private readonly int _maxEntries;

        /// <summary>
        /// The four options between the paragraph and the entry limit are passed as null by the
        /// shell and have no effect here.
        /// </summary>
        public SmartFeedback(Paragraph paragraph, object option1, object option2, object option3, object option4, int maxEntries)
        {
            _paragraph = paragraph;
            _maxEntries = maxEntries;
        }

        /// <summary>
        /// Appends the text in the given colour and drops the oldest entries past the limit. The
        /// option is passed as null by the shell and has no effect here. Callers may be on any
        /// thread, so the paragraph is changed through its dispatcher.
        /// </summary>
        public void Text(string text, object option, Color color)
        {
            _paragraph.Dispatcher.BeginInvoke(new Action(() =>
            {
                _paragraph.Inlines.Add(new Run(text) { Foreground = new SolidColorBrush(color) });
                while (_paragraph.Inlines.Count > _maxEntries)
                {
                    _paragraph.Inlines.Remove(_paragraph.Inlines.FirstInline);
                }
            }));
        }

        public void Clear()
        {
            _paragraph.Dispatcher.BeginInvoke(new Action(() => _paragraph.Inlines.Clear()));
        }
    }
}
