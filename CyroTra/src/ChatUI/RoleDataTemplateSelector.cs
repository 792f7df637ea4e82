/*
 * Chooses the WPF DataTemplate that displays each chat output item, based on the item's role and,
 * for assistant and system items, its message type. WPF calls SelectTemplate for each bound item.
 * The method returns one of the template properties, which whoever creates the selector must set.
 * If a matching property was left unset, null is returned for that item. Items that are not
 * OutputListItemViewModel, or whose role is not User, Assistant or System, go to the base
 * selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.ChatUI
{
    public class RoleDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the data template for user messages.
        /// </summary>
        public DataTemplate UserTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for default assistant messages.
        /// </summary>
        public DataTemplate AssistantDefaultTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for text-to-image messages.
        /// </summary>
        public DataTemplate AssistantText2ImageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for system information dialog messages.
        /// </summary>
        public DataTemplate SystemInfoDlgTemplate { get; set; }
        /// <summary>
        /// Returned only for system items whose message type is SysInfoFunctionCallDlg.
        /// </summary>
        public DataTemplate SystemInfoFunctionCallDlgTemplate { get; set; }
        public DataTemplate SystemSelectCardsDlgTemplate { get; set; }
        public DataTemplate SystemConfirmDlgTemplate { get; set; }
        public DataTemplate SystemConfirmDlgWithTabsTemplate { get; set; }
        public DataTemplate SystemAdjustedTextResultDlgTemplate { get; set; }
        /// <summary>
        /// Returned only for system items whose message type is AdjustedColorResultDlg.
        /// </summary>
        public DataTemplate SystemAdjustedColorResultDlgTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for formulas and VBA chat messages.
        /// </summary>
        public DataTemplate FormulasAndVBAChatTemplate { get; set; }

        /// <summary>
        /// Returned for system items whose message type is FlowNavFunctionMenu.
        /// </summary>
        public DataTemplate FlowNavFunctionMenuTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A failed cast gives null rather than throwing, so items of other types reach the
            // base call below.
            var itemvm = item as OutputListItemViewModel;
            if (itemvm == null)
            {
                return base.SelectTemplate(item, container);
            }

            // Role is checked before message type, so one RoleMsgType can map to different
            // templates. For example, Role System with TextAndImages gets SystemInfoDlgTemplate,
            // not AssistantText2ImageTemplate.
            switch (itemvm.Role)
            {
                // User items ignore ItemRoleMsgType entirely.
                case RoleType.User:
                    {
                        return this.UserTemplate;
                    }
                case RoleType.Assistant:
                    {
                        switch (itemvm.ItemRoleMsgType)
                        {
                            case RoleMsgType.TextAndImages:
                                {

                                    return this.AssistantText2ImageTemplate;
                                }
                            case RoleMsgType.FormulasAndVBAChat:
                                {
                                    return this.FormulasAndVBAChatTemplate;
                                }
                            // Any other message type under the assistant role uses the default
                            // assistant template, including types that select dialogs under the
                            // system role.
                            default:
                                {
                                    return this.AssistantDefaultTemplate;
                                }
                        }
                    };

                case RoleType.System:
                    {
                        switch (itemvm.ItemRoleMsgType)
                        {
                            case RoleMsgType.SysInfoSelectCardsDlg:
                                {
                                    return this.SystemSelectCardsDlgTemplate;
                                }
                            case RoleMsgType.SysConfirmDlg:
                                {
                                    return this.SystemConfirmDlgTemplate;
                                }
                            case RoleMsgType.SysConfirmDlgWithTabs:
                                {
                                    return this.SystemConfirmDlgWithTabsTemplate;
                                }
                            case RoleMsgType.AdjustedTextResultDlg:
                                {
                                    return this.SystemAdjustedTextResultDlgTemplate;
                                }
                            case RoleMsgType.AdjustedColorResultDlg:
                                {
                                    return this.SystemAdjustedColorResultDlgTemplate;
                                }
                            case RoleMsgType.SysInfoFunctionCallDlg:
                                {
                                    return this.SystemInfoFunctionCallDlgTemplate;

                                }
                            case RoleMsgType.FlowNavFunctionMenu:
                                {
                                    return this.FlowNavFunctionMenuTemplate;
                                }
                            // Any system message type not listed above falls back to the general
                            // info dialog template.
                            default:
                                return this.SystemInfoDlgTemplate;
                        }
                    };
                // Any other role leaves the switch and reaches the base call.
                default:
                    break;
            }


            // Reached only for non-OutputListItemViewModel items and unlisted roles.
            return base.SelectTemplate(item, container);


        }
    }
}
