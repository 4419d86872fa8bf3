/*
 * Project metadata for display and editing: title, author, company, description, picture bytes and
 * derived images, custom fields, an index and attached documents.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
	public interface IProjectInformation
	{
		string Title { get; set; }
		string Author { get; set; }
		string Company { get; set; }
		string Description { get; set; }
		/// <summary>
		/// The picture is stored as raw bytes, while ProjectImage and ConfigurationImage expose
		/// read-only WPF images.
		/// </summary>
		byte[] ProjectPicture { get; set; }
		
		bool HasProjectImage { get; }
		Image ProjectImage { get; }
		Image ConfigurationImage { get; }	

		string ProjectPath { get; }	
		/// <summary>
		/// A BindingList, so edits to custom fields raise list change notice.
		/// </summary>
		BindingList<CustomInformationField> CustomInformation { get; }

		string Index { get; set; }

		bool HasDetailInformation { get; set; }

		List<AttachedDocument> AttachedDocuments();

		void DeleteAttacedDocument(AttachedDocument documentToDelete);

		IExternalFileReader GetExternalFileReader();
		void SetSelected(AttachedDocument document, bool isSelected);
		void RemoveProjectImage();
		void LetUserSelectNewProjectPicture(string dialogTitle, string fileFilter, string initialDirectory);
	}
}
