/*
 * Puts a read-only check in front of two other project handlers, each of which receives the same
 * FileInfo. Writable files go straight to the open handler, and read-only ones prompt the user
 * first.
 */
using System.IO;
using GardeNor.Frame.Plugin.Localisation;


namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class OpenReadonlyProject : IHandleProjectSelection
    {
        public OpenReadonlyProject(IHandleProjectSelection openWriteableProject, IHandleProjectSelection createProject)
        {
            this.openWriteableProject = openWriteableProject;
            this.createProject = createProject;
        }

        public void HandleProjectSelected(FileInfo path)
        {
            if (!path.IsReadOnly)
            {
                this.openWriteableProject.HandleProjectSelected(path);
            }
            else
            {
                this.HandleReadonlyProject(path);
            }
        }

        private void HandleReadonlyProject(FileInfo path)
        {
            switch (UserMessage.PromptMultipleChoice(new Loc("Project:OpenReadOnlyProject_Msg").Text, new string[] { new Loc("Project:OpenReadOnlyProject_MakeWriteable").Text, new Loc("Project:OpenReadOnlyProject_SaveAs").Text }))
            {
                // First choice: clear the file's read-only attribute, then open it as a writable
                // project.
                case 0:
                    {
                        path.IsReadOnly = false;

                        this.openWriteableProject.HandleProjectSelected(path);

                        break;
                    }

                // The second choice hands the path to the create-project handler; any other prompt
                // result matches no case and nothing happens.
                case 1:
                    {
                        this.createProject.HandleProjectSelected(path);

                        break;
                    }
            }
        }
        private readonly IHandleProjectSelection openWriteableProject;
        private readonly IHandleProjectSelection createProject;
    }
}
