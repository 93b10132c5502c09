namespace SYNOLIO.Mobile.Client.IO
{
    // A file which is assumed to be downloading
    public class DownloadingFile<TFile> : File
        where TFile : File, new()
    {
        /// <summary>
        /// Owner, id and naming come from this template, so a download resolves to the same
        /// directory as the finished file.
        /// </summary>
        private readonly TFile fileBaseTemplate;

        public override string BaseDirectory => fileBaseTemplate.BaseDirectory;

        /// <summary>
        /// Example: a template extension "jpg" gives "jpg.dl", so partial downloads do not match a
        /// search for the completed extension.
        /// </summary>
        public override string Extension => fileBaseTemplate.Extension + ".dl";

        public override string Prefix => fileBaseTemplate.Prefix;

        // Internal use only
        public DownloadingFile()
        {
            fileBaseTemplate = new TFile();
        }

        /// <summary>
        /// Downloading file instance representing the provided 'file' object
        ///  which should be initialised already.
        /// </summary>
        /// <param name="file">Initialised instance of base type T used as the downloading file's template</param>
        public DownloadingFile(TFile file)
            : this(file, content: null)
        {
        }

        /// <summary>
        /// Downloading file instance representing the provided 'file' object
        ///  which should be initialised already.
        /// </summary>
        /// <param name="file">Initialised instance of base type T used as the downloading file's template</param>
        /// <param name="content">The content of the file</param>
        public DownloadingFile(TFile file, byte[] content)
        {
            fileBaseTemplate = file;
            // The template's owner and id are copied here; the content may be null until it is set
            // later.
            Initialise(file, content);
        }

        public TFile GetAsCompletedDownload()
        {
            // A new instance is needed because Initialise may run only once per object.
            TFile completedFile = new TFile();
            completedFile.Initialise(fileBaseTemplate, Content);
            return completedFile;
        }
    }

    public class DownloadTagFile<TFile> : DownloadingFile<TFile>
        where TFile : File, new()
    {
        /// <summary>
        /// Example: "jpg" becomes "jpg.dl-tag", keeping tag files apart from plain downloads.
        /// </summary>
        public override string Extension => base.Extension + "-tag";

        // internal use only
        public DownloadTagFile()
        {
        }

        public DownloadTagFile(TFile file) : base(file)
        {
        }
    }
}
