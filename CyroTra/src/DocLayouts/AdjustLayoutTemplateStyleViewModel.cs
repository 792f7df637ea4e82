/*
 * Holds the state for adjusting a layout template's style. SelectedTemplateName calls
 * OnPropertyChanged only when the new name differs. The rule list and the four option dictionaries
 * are plain auto-properties.
 */
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace CyroTra.DocLayouts
{
    public class AdjustLayoutTemplateStyleViewModel : MyNotifyPropertyChanged
    {
        private string? _SelectedTemplateName { get; set; }
        public string? SelectedTemplateName
        {
            get { return _SelectedTemplateName; }
            set
            {
                if (_SelectedTemplateName != value) 
                {
                    _SelectedTemplateName = value;
                    OnPropertyChanged(nameof(SelectedTemplateName));
                }
            }
        }

        /// <summary>
        /// Replacing any of these five collections calls no OnPropertyChanged.
        /// </summary>
        public List<AdjustTemplatedStyleRuleViewModel>? StyleRules { get; set; }
        public Dictionary<string, string>? FontFamilies { get; set; }
        public Dictionary<string, float>? FontSizesMap { get; set; }
        public Dictionary<EnumRowHeightType, string>? RowHeightTypes { get; set; }
        public Dictionary<string, string>? AlignmentOptions { get; set; }
    }
}
