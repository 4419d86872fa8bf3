/*
 * Represents one help-page entry in one of two shapes, chosen by the constructor: a leaf with a
 * file name and full path and no child list, or a group whose path is null and whose child list
 * starts empty. Groups take children through AddHelpFile, which retitles each child that is a
 * HelpFile. GetAllChildHelpFiles copies a group's children out to a caller's list.
 * IsVirtualDirectory tells the two shapes apart by whether the child list exists. Outside code can
 * change only the image after construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.ViewModel.Help
{
    /// <summary>
    /// This class defines a help file that will be displayed in the Virtual Directory's help page.
    /// </summary>
    public class HelpFile : IHelpFile
    {
        string title;
        string description;
        string filename;
        string fullPath;
        Image helpImage;
        /// <summary>
        /// Null marks a leaf, and a non-null list marks a group even while it is empty.
        /// </summary>
        IList<IHelpFile> childHelpFiles;

        public string Title
        {
            get { return title; } 
            private set { title = value; }
        }

        public string Description
        {
            get { return description; }
            private set { description = value; }
        }

        public string Filename
        {
            get { return filename; }
            private set { filename = value; }
        }

        public string FullPath
        {
            get { return fullPath; }
            private set { fullPath = value; }
        }

        public Image HelpImage
        {
            get { return helpImage; }
            set { helpImage = value; }
        }

        private IList<IHelpFile> ChildHelpFiles
        {
            get { return childHelpFiles; }
            set { childHelpFiles = value; }
        }

        /// <summary>
        /// Initializes a HelpFile object for a direct help file
        /// </summary>
        /// <param name="title">The title for the main label in the UI generation. If this value is null then the filename will be used.</param>
        /// <param name="description">The description for the main label in the UI generation.</param>
        /// <param name="filename">The name of the help file without the directory information.</param>
        /// <param name="fullPath">The fullpath of the help file to enable opening it from the virtual directory's help page.</param>
        /// <param name="helpImage">A help image (the file's icon)
        /// </param>
        public HelpFile(string title, string description, string filename, string fullPath, Image helpImage)
        {
            Title = title;
            Description = description;
            Filename = filename;
            FullPath = fullPath;
            HelpImage = helpImage;
            // A null list makes IsVirtualDirectory return false and makes AddHelpFile refuse every
            // child.
            ChildHelpFiles = null;
        }

        /// <summary>
        /// Initializes a HelpFile object for a shortcut to a virtual directory (a help node that opens another help page).
        /// </summary>
        /// <param name="title">The title for the main label in the UI generation. If this value is null then the directory name of the virtual directory will be used.</param>
        /// <param name="description">The description for the main label in the UI generation.</param>
        /// <param name="helpImage">A help image (the file's icon)</param>
        public HelpFile(string title, string description, Image helpImage)
        {
            Title = title;
            Description = description;
            Filename = null;
            FullPath = null;
            HelpImage = helpImage;
            // An empty list rather than null is what makes this entry a group.
            ChildHelpFiles = new List<IHelpFile>();
        }

        public bool AddHelpFile(IHelpFile helpFile)
        {
            // Returns false for a leaf and for a null child; duplicates are not checked, so the
            // same entry can be added twice.
            if (null == FullPath && null != ChildHelpFiles && null != helpFile)
            {
                ChildHelpFiles.Add(helpFile);
                // Other IHelpFile implementations are stored as they are and keep their own
                // titles.
                if (helpFile is HelpFile)
                    (helpFile as HelpFile).MakeChildOfVirtualDirectory();
                return true;
            }
            return false;
        }

        public void GetAllChildHelpFiles(List<IHelpFile> filesList)
        {
            // Appends without clearing and copies only direct children, skipping null ones; for a
            // leaf or a null list, nothing is added.
            if (null != ChildHelpFiles && null != filesList)
                foreach (var file in ChildHelpFiles)
                {
                    if (null != file)
                        filesList.Add(file);
                }            
        }

        public bool IsVirtualDirectory()
        {
            if (null != ChildHelpFiles)
                return true;

            return false;
        }

        /// <summary>
        /// Calculates the title of a help page from the help file Filename or if it is a virtual directory by using the last directory of the path.
        /// </summary>
        private void MakeChildOfVirtualDirectory()
        {
            // A leaf's file name replaces any title passed to the constructor, so a child built
            // with "Guide.pdf" is titled "Guide.pdf". A group has a null Filename and FullPath, so
            // it keeps its own title.
            if (null != Filename)
            {
                Title = Filename;
            }
            else if (null != FullPath)
            {
                // Reached only for an entry built with the leaf constructor and a null file name.
                string directoryOnly = Path.GetDirectoryName(FullPath);
                if (null != directoryOnly)
                {
                    // Directory.GetDirectories lists the subdirectories of the folder that
                    // contains FullPath, as full paths. The last one returned becomes the title,
                    // and the title stays unchanged when the folder has none.
                    string[] parts = Directory.GetDirectories(directoryOnly);
                    if(null != parts && parts.Length > 0)
                        if(null != parts[parts.Length - 1])
                            Title = parts[parts.Length - 1];
                }
                    
            }
        }
    }
}
