/*
 * Picks the WPF DataTemplate for each chat output item, first by its role and then by its message
 * type. The templates are plain settable properties filled in by whoever creates the selector;
 * SelectTemplate only chooses among them and returns whichever property it picks, null if that one
 * was never set.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.UI
{
    public class RoleDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UserTemplate { get; set; }
        public DataTemplate AssistantDefaultTemplate { get; set; }
        public DataTemplate AssistantText2ImageTemplate { get; set; }
        public DataTemplate SystemInfoDlgTemplate { get; set; }
        public DataTemplate SystemSelectCardsDlgTemplate { get; set; }
        public DataTemplate SystemConfirmDlgTemplate { get; set; }
        public DataTemplate SystemConfirmDlgWithTabsTemplate { get; set; }
        public DataTemplate SystemAdjustedTextResultDlgTemplate { get; set; }
        public DataTemplate SystemAdjustedColorResultDlgTemplate { get; set; }
        public DataTemplate FormulasAndVBAChatTemplate { get; set; }


        /// <summary>
        /// Items that aren't OutputListItemViewModel, and roles other than User, Assistant and
        /// System, fall through to the base selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is OutputListItemViewModel itemVm)
            {
                switch (itemVm.Role)
                {
                    case RoleType.User:
                        return UserTemplate;
                    case RoleType.Assistant:
                        // Assistant messages use the default template unless their type has its
                        // own; for example a TextAndImages reply gets AssistantText2ImageTemplate.
                        switch (itemVm.ItemRoleMsgType)
                        {
                            case RoleMsgType.TextAndImages: 
                                return AssistantText2ImageTemplate;
                            case RoleMsgType.FormulasAndVBAChat:
                                return FormulasAndVBAChatTemplate;
                            default:
                                return AssistantDefaultTemplate;
                        }
                    case RoleType.System:

                        // System messages map five dialog types to their own templates; any other
                        // type is shown with SystemInfoDlgTemplate.
                        switch (itemVm.ItemRoleMsgType)
                        {
                            case RoleMsgType.SysInfoSelectCardsDlg:
                                return SystemSelectCardsDlgTemplate;
                            case RoleMsgType.SysInfoConfirmDlg:
                                return SystemConfirmDlgTemplate;
                            case RoleMsgType.SysInfoConfirmDlgWithTabs:
                                return SystemConfirmDlgWithTabsTemplate;
                            case RoleMsgType.AdjustedTextResultDlg:
                                return SystemAdjustedTextResultDlgTemplate;
                            case RoleMsgType.AdjustedColorResultDlg:
                                return SystemAdjustedColorResultDlgTemplate;
                            default:
                                return SystemInfoDlgTemplate;
                        }
                }
            }
            // Reached only for items that aren't the view model or for an unlisted role, since
            // every matched role returns inside its switch.
            return base.SelectTemplate(item, container);
        }
    }
}
