/*
 * Workflow step that, when shown, highlights the create-machine button on the shared start
 * control. It places that control on the left of the main frame and a fixed information panel on
 * the right. MainFrame must be set before Show, or Show fails with a null reference.
 */
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    public class CreateNewMachine : IWorkflowItem
    {
        #region Fields

        private IMainFrame mainFrame;

        private readonly StartControl startControl;
        private readonly GeneralInfoControl infoControl;

        #endregion

        #region Constructors
        public CreateNewMachine(StartControl startControl)
        {
            // Built once: the title and "no project selected" message are fixed at construction,
            // and the same control is reused on every Show.
            var infoModel = new GeneralInfoModel { Title = new Localisation.Loc("Properties:Information_ProjectInformation_txt").Text, Message = new Localisation.Loc("Project:Project_Info_No_Project_Selected").Text };
            infoControl = new GeneralInfoControl { DataContext = infoModel };

            this.startControl = startControl;
        }

        #endregion

        #region IWorkflowItem Members

        public void Show()
        {
            // Highlighting happens before the controls are shown, so the start control appears
            // already marked.
            startControl.HighlightCreateNewMachineButton();

            mainFrame.ShowLeft(startControl);
            mainFrame.ShowRight(infoControl);
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        #endregion
    }
}
