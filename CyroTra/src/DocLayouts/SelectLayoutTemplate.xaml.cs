/*
 * Picker control that lists the layout templates as cards. The constructor maps each template from
 * LayoutTemplates to a card. Choosing a card in the view model sets SelectedTemplateId and closes
 * the hosting window. The manager button instead opens the templates manager and closes with an
 * empty id. SelectedTemplateId stays null if the window is closed any other way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.DocLayouts
{
    public partial class SelectLayoutTemplate : UserControl
    {
        private readonly AppBaseCtx _appCtx;
        private readonly LayoutTemplates _LayoutTemplatesMgr = null;
        public string SelectedTemplateId { get; set; }
        private AppServiceProvider _AppService;

        private SelecLayoutTemplateViewModel _mainVM = new SelecLayoutTemplateViewModel();
        public SelectLayoutTemplate(AppBaseCtx appCtx, LayoutTemplates layoutTemplatesMgr, AppServiceProvider appService)
        {
            InitializeComponent();

            _appCtx = appCtx;
            _LayoutTemplatesMgr = layoutTemplatesMgr;
            _AppService = appService;

            var tdList = _LayoutTemplatesMgr.GetDocLayoutTemplates();

            List<DocLayoutTemplateCard> tempList = tdList.Select(t => new DocLayoutTemplateCard
            {
                TemplateId = t.TemplateId,
                Title = t.Name,
                Description = t.Description
            }).ToList();

            _mainVM.DocLayoutTemplateCardList = new System.Collections.ObjectModel.ObservableCollection<DocLayoutTemplateCard>(tempList);

            _mainVM.SelectedCardChanged += CardItem_Click;
            DataContext = _mainVM;
        }

        private void CardItem_Click(DocLayoutTemplateCard card)
        {
            SelectedTemplateId = card.TemplateId;
            CloseThisWindow();
        }

        private void DefaultAutoLayoutManager_Click(object sender, RoutedEventArgs e)
        {
            // The empty id marks that no template was picked. It is set before the manager dialog
            // opens.
            SelectedTemplateId = "";
            _LayoutTemplatesMgr.ShowLayoutTemplatesManagerDialog("Layout Templates Manager", _AppService);
            CloseThisWindow();
        }

        private void CloseThisWindow()
        {
            // When the control is not hosted in a window, nothing is closed.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.Close();
            }
        }
    }
}
