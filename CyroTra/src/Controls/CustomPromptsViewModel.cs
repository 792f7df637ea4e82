/*
 * Holds five editable prompt texts as bindable string properties. Each public setter stores the
 * new text and raises a change notification under its own public name only when the text differs
 * from what is stored. Every prompt starts as null until something assigns it, and no setter
 * checks for null or empty text.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    public class CustomPromptsViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for the article optimization text, declared as a private auto-property.
        /// Only the public wrapper raises notifications, so a write made here directly would not
        /// reach any binding.
        /// </summary>
        private string _ArticleOptimizationPrompt { get; set; }

        public string ArticleOptimizationPrompt
        {
            get { return _ArticleOptimizationPrompt; }
            set
            {
                // String != compares contents, not instances, so assigning a new string with the
                // same characters raises nothing. Assigning null when the value is already null
                // raises nothing either.
                if (value != _ArticleOptimizationPrompt)
                {
                    _ArticleOptimizationPrompt = value;
                    OnPropertyChanged(nameof(ArticleOptimizationPrompt));
                }
            }
        }
        private string _ContinuationPrompt { get; set; }

        public string ContinuationPrompt
        {
            get { return _ContinuationPrompt; }
            set
            {
                if (value != _ContinuationPrompt)
                {
                    _ContinuationPrompt = value;
                    OnPropertyChanged(nameof(ContinuationPrompt));
                }
            }
        }
        private string _MeetingSummaryPrompt { get; set; }

        public string MeetingSummaryPrompt
        {
            get { return _MeetingSummaryPrompt; }
            set
            {
                if (value != _MeetingSummaryPrompt)
                {
                    _MeetingSummaryPrompt = value;
                    OnPropertyChanged(nameof(MeetingSummaryPrompt));
                }
            }
        }
        private string _WeeklyReportPrompt { get; set; }

        public string WeeklyReportPrompt
        {
            get { return _WeeklyReportPrompt; }
            set
            {
                if (value != _WeeklyReportPrompt)
                {
                    _WeeklyReportPrompt = value;
                    OnPropertyChanged(nameof(WeeklyReportPrompt));
                }
            }
        }
        /// <summary>
        /// Like the other four prompts, this accepts null or empty text unchecked and stores it as
        /// given.
        /// </summary>
        private string _ContentSummaryPrompt { get; set; }

        public string ContentSummaryPrompt
        {
            get { return _ContentSummaryPrompt; }
            set
            {
                if (value != _ContentSummaryPrompt)
                {
                    _ContentSummaryPrompt = value;
                    OnPropertyChanged(nameof(ContentSummaryPrompt));
                }
            }
        }
    }
}
