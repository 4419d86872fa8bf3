/*
 * View-model for the language chooser. It stays visible only while no primary project is open,
 * raising PropertyChanged for bindings, and shows a localised warning when a different language is
 * picked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Localisation;
using System.Globalization;

namespace GardeNor.Frame.Plugin.ViewModel {
  public class LanguageSelectionModel : INotifyPropertyChanged {
    /// <summary>
    /// Both texts are looked up once, when the class is first used, so a later change of the active
    /// language does not update them.
    /// </summary>
    public static readonly string CHANGE_LANGUAGE_MESSAGE =
        new Loc("Default:Change_Language_Restart_Msg").Text;
    public static readonly string CHANGE_LANGUAGE_MESSAGE_TITLE =
        new Loc("Default:Change_Language_Title").Text;

    private bool visible;

    public LanguagesService LanguagesService { get; private set; }

    private IEnumerable<CultureInfo> languages;

    public IEnumerable<CultureInfo> Languages {
      get { return languages; }
      private set { languages = value; }
    }

    public LanguageSelectionModel(IProjectService projectService) {
      // On each primary-project change, Visible is recomputed from the service passed to the
      // handler.
      projectService.PrimaryProjectChanged += ProjectChanged;
      LanguagesService = new LanguagesService();
      Visible = true;
    }

    public bool Visible {
      get { return this.visible; }
      private set {
        this.visible = value; 
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
      }
    }

    private void ProjectChanged(IProjectService service) {
      // Hidden while a primary project is open, and shown again once none is.
      Visible = !service.HasPrimaryProject;
    }

    public void SelectLanguage(CultureInfo language, CultureInfo oldLanguage) {
      // CultureInfo has no == overload, so this compares references: two distinct instances of the
      // same culture still count as different and trigger the warning.
      if (language != oldLanguage) {
        // Any exception from the prompt is swallowed. This method only shows the warning and does
        // not itself switch the language.
        try {
          UserMessage.PromptWarning(CHANGE_LANGUAGE_MESSAGE);
        }
        catch {
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
