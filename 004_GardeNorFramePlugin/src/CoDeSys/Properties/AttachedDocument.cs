/*
 * Exposes one attached document, backed by a structured-view node, as bindable properties: an id,
 * the file name and full title read from the node, and a nullable selection state with a
 * ready-made parameter for toggling it.
 */
using System;
using _3S.CoDeSys.Core.Objects;
using System.IO;
using _3S.CoDeSys.ExternalFileObject;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    public class AttachedDocument
    {
        public int DocumentId
        {
            get;
            set;
        }

        public ISVNode StructuredViewNode
        {
            get;
            set;
        }

        /// <summary>
        /// Any object that is not an external file object gives an empty string. Otherwise the name
        /// after the last directory separator is returned, e.g. docs\manual.pdf gives manual.pdf on
        /// Windows. A path with no separator is returned whole, because LastIndexOf gives -1.
        /// </summary>
        public string FileName
        {
            get {
                IExternalFileObject doc = StructuredViewNode.GetObjectToRead().Object as IExternalFileObject;
                
                if (doc == null)
                    return string.Empty;

                string refPath = doc.FileReference.RelativePath;
                return refPath.Substring(refPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
        }

        public string DocumentTitle
        {
            get
            {
                return StructuredViewNode.GetFullName();
            }
        }
        
        public bool? IsSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Pairs the id with the inverted selection, e.g. id 7 when selected gives {7, false}; a
        /// null selection stays null instead of flipping.
        /// </summary>
        public object[] ToggleIsSelectedParameter
        {
            get
            {
                return new object[] { DocumentId, IsSelected == null ? null : new bool?(!IsSelected.Value) };
            }
        }
    }
}
