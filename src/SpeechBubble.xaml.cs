using System.Windows;
using System.Windows.Controls;

namespace MyMusicTutor {
    /// <summary>
    /// A speech bubble that shows the tutor's text.
    /// </summary>
    public partial class SpeechBubble : UserControl {
        /// <summary>
        /// Creates the speech bubble.
        /// </summary>
        public SpeechBubble() {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the text shown in the bubble.
        /// </summary>
        public void SetBubbleText(string bubbleText) {
            // Text wraps at 180 inside the 200-wide bubble. The canvas does not clip, so long text
            // runs below the 80-high body.
            textblockBubbleText.Text = bubbleText;
        }
    }
}
