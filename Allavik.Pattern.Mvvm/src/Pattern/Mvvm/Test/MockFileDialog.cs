/*
 * Test implementation of IFileDialog that keeps every dialog setting as a plain property, with
 * defaults from the constructor. Subclasses supply the chosen file names and Show. The safe names
 * are worked out from FileName and FileNames by dropping the directory part. The explicit
 * interface members return those arrays as sequences.
 */
using System.IO;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm.Test
{
    abstract class MockFileDialog : IFileDialog
    {
        private MockDialogService service;

        /// <summary>
        /// The service must not be null; subclasses reach it through Service.
        /// </summary>
        protected MockFileDialog(MockDialogService service)
        {
            if (service == null)
            {
                throw Error.ArgumentNull("service");
            }

            this.service = service;
            this.AddExtension = true;
            this.CheckFileExists = false;
            this.CheckPathExists = true;
            this.DefaultExt = string.Empty;
            this.DereferenceLinks = false;
            this.Filter = string.Empty;
            this.FilterIndex = 1;
            this.InitialDirectory = string.Empty;
            this.Title = string.Empty;
            this.ValidateNames = false;
        }

        protected MockDialogService Service
        {
            get { return this.service; }
        }

        public bool AddExtension { get; set; }

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; }

        public string DefaultExt { get; set; }

        public bool DereferenceLinks { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public string InitialDirectory { get; set; }

        public string Title { get; set; }

        public bool ValidateNames { get; set; }

        public string SafeFileName
        {
            get
            {
                // Null, empty or whitespace names give an empty string and are never passed to
                // Path.GetFileName. For example, "C:\data\a.txt" gives "a.txt".
                if (!string.IsNullOrWhiteSpace(this.FileName))
                {
                    return Path.GetFileName(this.FileName);
                }
                return string.Empty;
            }
        }

        public string[] SafeFileNames
        {
            get
            {
                // FileNames is read once, and the result keeps its length and order. For example,
                // {"C:\x\a.txt", " "} gives {"a.txt", ""}.
                var fileNames = this.FileNames;
                var safeFileNames = new string[fileNames.Length];
                for (int i = 0; i < fileNames.Length; i++)
                {
                    var fileName = fileNames[i];
                    safeFileNames[i] = string.IsNullOrWhiteSpace(fileName) ? string.Empty : Path.GetFileName(fileName);
                }

                return safeFileNames;
            }
        }

        public abstract string FileName { get; set; }

        public abstract string[] FileNames { get; }

        public abstract bool? Show();

        /// <summary>
        /// Callers going through IFileDialog get the same arrays the subclass returns, typed as
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> IFileDialog.FileNames
        {
            get { return this.FileNames; }
        }

        System.Collections.Generic.IEnumerable<string> IFileDialog.SafeFileNames
        {
            get { return this.SafeFileNames; }
        }
    }
}
