/*
 * Lists document entities in a spinner and shows the selected one, either as one scaled image or
 * page by page as a PDF drawn with PdfRenderer. Picking an item drives the flow: OnItemSelected
 * resets paging when a different document is chosen, detects the type from the content's leading
 * bytes, displays it and then adjusts the forward and rewind buttons. The selected id, detected
 * type and current and total page are kept in a Bundle that is saved and restored when the
 * activity is recreated, so ConfigureButtons can reselect the earlier document. Each PDF page is
 * drawn on the UI thread from a temporary cache file that is written for that call and deleted
 * afterwards.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Android.Graphics.Pdf;
using Android.OS;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using GalaSoft.MvvmLight.Command;
using Java.IO;
using System.Text;
using System.Threading.Tasks;
using AndroidWidget = global::Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{

    public class DocumentView : MobileActivity, IDocumentView
    {
        private ImageView forwardImg;
        private ImageView rewindImg;
        /// <summary>
        /// Filled by ConfigureButtons and used as the spinner adapter's data, so OnItemSelected can
        /// index it with the spinner position.
        /// </summary>
        public List<IDocumentProcessEntity> Documents { get; } = new List<IDocumentProcessEntity>();

        /// <summary>
        /// Backing store for the four state properties below. On recreation it is replaced by the
        /// saved bundle. GetInt returns 0 for a missing key, so a fresh instance starts with page 0
        /// of 0 and selected id 0.
        /// </summary>
        private Bundle stateBundle = new Bundle();
        public static readonly string SampleFile = "test3.pdf";
        /// <summary>
        /// Matched as substrings of DocumentExtension, which is the uppercased text of the first
        /// ten content bytes. A PNG signature carries the letters PNG, so PNG files are recognised
        /// by name.
        /// </summary>
        private static readonly List<string> ImageExtensions = new List<string> { "JPG", "JPEG", "BMP", "PNG" };
        private static readonly string PdfExtension = "PDF";
        /// <summary>
        /// Key under which stateBundle is nested in the activity's saved state, so it can be found
        /// again in OnCreateActivity.
        /// </summary>
        private const string StateKey = "DocumentView_State";
        private Spinner docSpinner;
        private ScaleImageView pdfView;
        private TextView errorTextView;
        private IDocumentProcessEntity SelectedDoc;

        // Properties with explicit getter/setter calls
        private int SelectedDocId
        {
            get => stateBundle.GetInt("SelectedDocId");
            set => stateBundle.PutInt("SelectedDocId", value);
        }

        private string DocumentExtension
        {
            get => stateBundle.GetString("DocumentExtension");
            set => stateBundle.PutString("DocumentExtension", value);
        }

        private int PageCount
        {
            get => stateBundle.GetInt("PageCount");
            set => stateBundle.PutInt("PageCount", value);
        }

        private int TotalPageCount
        {
            get => stateBundle.GetInt("TotalPageCount");
            set => stateBundle.PutInt("TotalPageCount", value);
        }

        protected override  void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SupportActionBar.Hide(); // Hiding the Appbar

            if (bundle != null)
            {

                // Restores the paging state saved by OnSaveInstanceState. Without this, a
                // recreated activity would start over at the first document.
                stateBundle = bundle.GetBundle(StateKey);
            }

            SetContentView(Resource.Layout.activity_document_view);

            // Set the back button of the header bar color
            var backImage = base.FindViewById<ImageView>(Resource.Id.imgBack);
            // Tints the back arrow with the success colour. SrcIn keeps the arrow's shape and
            // replaces its colour.
            var drawable = Resources.GetDrawable(Resource.Drawable.ic_arrow_back_24dp);
            drawable.SetColorFilter(Resources.GetColor(Resource.Color.success, null), PorterDuff.Mode.SrcIn);
            backImage.SetImageDrawable(drawable);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Save only the persistent state bundle
            outState.PutBundle(StateKey, stateBundle);
            base.OnSaveInstanceState(outState);
        }
        

        /// <summary>
        /// A null or empty list leaves the current Documents unchanged. Each spinner label is the
        /// description or, when that is blank, a localised prefix plus the 1-based index. For
        /// example, the third document with no description gets the prefix followed by " 3".
        /// </summary>
        public void ConfigureButtons(IList<IDocumentProcessEntity> documents)
        {
            if (documents != null && documents.Count() > 0)
            {
                Documents.Clear();
                Documents.AddRange(documents);
            }


            docSpinner = base.FindViewById<Spinner>(Resource.Id.sp_document_types);
            var docAdapter = new ObjectToStringArrayAdapter<IDocumentProcessEntity>(
                this, Resource.Drawable.sp_document_row_layout, Documents, x => string.IsNullOrWhiteSpace(x.Description)
                ? Resources.GetString(Resource.String.fh_jsa_doc)
                 + " " + (Documents.IndexOf(x) + 1) : x.Description);
            docAdapter.SetDropDownViewResource(Resource.Drawable.sp_checkitem_row_layout);
            docSpinner.Adapter = docAdapter;
            pdfView = base.FindViewById<ScaleImageView>(Resource.Id.pdfView);
            // Unregister any existing event handler to avoid multiple subscriptions
            docSpinner.ItemSelected -= OnItemSelected; 
            docSpinner.ItemSelected += OnItemSelected;
            
            //This will only be true if the form has more than 1 page, we need to preselect the page that was selected when back was clicked
            if (TotalPageCount > 1)
            {
                // A total above one can only come from restored state for a multi-page PDF, so the
                // saved id is used to find that document again.
                SelectedDoc = Documents.FirstOrDefault(s => s.Id == SelectedDocId);

                // The position is found by matching the label text against the document's
                // description.
                docSpinner.SetSelection(((ArrayAdapter<string>)docAdapter).GetPosition(SelectedDoc.Description));
            }
            else { 
                // Otherwise the first document is selected, which raises ItemSelected and starts
                // the display flow.
                docSpinner.SetSelection(((ArrayAdapter<string>)docAdapter).GetPosition(Documents.FirstOrDefault().Description));
            }

            var btnDocumentBack = FindViewById<ImageView>(Resource.Id.btnDocumentBack);
            // Back leaves the activity.
            btnDocumentBack.SetClickCommand(new RelayCommand(() =>
            {
                Close();
            }));

            forwardImg = base.FindViewById<ImageView>(Resource.Id.mfdi_forward);
            //Forward button will change the pdf document to the next page.
            forwardImg.SetClickCommand(new RelayCommand(() =>
            {
                // Moves to the next page and draws it. The false argument keeps
                // UpdatePageNavigationState from disabling rewind. After moving forward there is
                // always an earlier page, so rewind is then enabled.
                PageCount++;
                ShowPDF(false);
                rewindImg.SetBackgroundColor(new global::Android.Graphics.Color(
                    ContextCompat.GetColor(this, Resource.Color.success)));
                rewindImg.Enabled = true;
            }));
            
            rewindImg = base.FindViewById<ImageView>(Resource.Id.mfdi_rewind);
            // Does nothing on page 1. Click handlers run on the UI thread, so RunOnUiThread inside
            // ShowPDF runs at once, and the button changes below override the ones it made.
            rewindImg.SetClickCommand(new RelayCommand(() =>
            {
                if (PageCount > 1)
                {
                  PageCount--;
                  ShowPDF(false);
                  //If there is only 1 page shown then we rewind to the first one
                  if (PageCount == 1){
                      rewindImg.SetBackgroundColor(new global::Android.Graphics.Color(
                          ContextCompat.GetColor(this, Resource.Color.hardhat)));
                      rewindImg.Enabled = false;
                  }
                  // After stepping back the current page is below the total, so forward is always
                  // usable again.
                  forwardImg.SetBackgroundColor(new global::Android.Graphics.Color(
                      ContextCompat.GetColor(this, Resource.Color.success)));
                  forwardImg.Enabled = true;
                }
            }));
        }
        /// <summary>
        /// The order matters. The reset comes first, so PageCount is 1 for a newly chosen document
        /// and its type is detected again. When the same document is selected again with a restored
        /// mid-document page, detection is skipped and the stored type and page total are reused.
        /// </summary>
        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (Documents?.Count <= 0)
                return;

            ResetSelectionIfChanged(e.Position);

            errorTextView = base.FindViewById<TextView>(Resource.Id.imgErrorView);
            var imgView = base.FindViewById<ImageView>(Resource.Id.imgView);
            errorTextView.Visibility = global::Android.Views.ViewStates.Gone;

            UpdateHighRiskVisibility();
            if (PageCount == 1)
            {
                DetectDocumentType(Documents[e.Position].Content);
            }

            DisplayDocument(imgView);
            UpdateNavigationButtons();
        }

        /// <summary>
        /// The early return keeps the current page when the chosen item is the document already
        /// selected. Any other choice resets to page 1 of 1, enables forward and disables rewind.
        /// For PDFs the real total is filled in later by DetectDocumentType.
        /// </summary>
        private void ResetSelectionIfChanged(int position)
        {
            if (SelectedDoc != null && Documents.FirstOrDefault(s => s.Id == SelectedDoc.Id) == Documents[position])
                return;

            TotalPageCount = 1;
            PageCount = 1;
            forwardImg.SetBackgroundColor(new global::Android.Graphics.Color(
                ContextCompat.GetColor(this, Resource.Color.success)));
            forwardImg.Enabled = true;
            rewindImg.SetBackgroundColor(new global::Android.Graphics.Color(
                ContextCompat.GetColor(this, Resource.Color.hardhat)));
            rewindImg.Enabled = false;

            SelectedDoc = Documents[position];
            SelectedDocId = Documents[position].Id;
        }

        /// <summary>
        /// Only a SafetyFormEntity with IsHighRisk shows the high-risk layout. Otherwise large and
        /// extra-large screens use Invisible, which keeps the space it takes, and smaller screens
        /// use Gone, which collapses it.
        /// </summary>
        private void UpdateHighRiskVisibility()
        {
            var jsadHighRiskLayout = base.FindViewById<LinearLayout>(Resource.Id.ll_high_risk);

            if (SelectedDoc is SafetyFormEntity safetyForm && safetyForm.IsHighRisk)
            {
                jsadHighRiskLayout.Visibility = global::Android.Views.ViewStates.Visible;
            }
            else
            {
                // Masking with SizeMask isolates the screen size class. The size constants rise
                // from small to extra-large, so ">=" covers large and above.
                var screenSize = Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
                var isTablet = screenSize >= ScreenLayout.SizeLarge;
                jsadHighRiskLayout.Visibility = isTablet ? global::Android.Views.ViewStates.Invisible : global::Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Empty content gives an empty header, no signature matches and no PDF text is found, so
        /// DisplayDocument shows the error text. A "%PDF" header contains "PDF" and a PNG header
        /// contains "PNG". JPEG and BMP are set from their signature bytes, replacing the header
        /// text.
        /// </summary>
        private void DetectDocumentType(byte[] content)
        {
            var documentHeader= System.Text.Encoding.ASCII.GetString(content, 0, Math.Min(10, content.Length));
            DocumentExtension = documentHeader.ToUpper();
            // JPEG and BMP headers do not contain their names, so their signature bytes are checked.
            if (content.Length >= 3 && content[0] == 0xFF && content[1] == 0xD8 && content[2] == 0xFF)
                DocumentExtension = "JPEG";
            else if (content.Length >= 2 && content[0] == (byte)'B' && content[1] == (byte)'M')
                DocumentExtension = "BMP";

            if (DocumentExtension.Contains(PdfExtension))
            {
                TotalPageCount = GetPdfPageCount(content);
            }
        }

        /// <summary>
        /// PdfRenderer reads from a ParcelFileDescriptor, so the bytes go to a temporary file
        /// first. The finally block removes that file even when opening the PDF throws.
        /// </summary>
        private int GetPdfPageCount(byte[] content)
        {
            var file = WritePdfToTempFile(content);
            try
            {
                using (var fileDescriptor = ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly))
                using (var renderer = new PdfRenderer(fileDescriptor))
                {
                    return renderer.PageCount;
                }
            }
            finally
            {
                file.Delete();
            }
        }

        /// <summary>
        /// PDF drawing is started from a background task but ShowPDF moves the work back to the UI
        /// thread. Passing PageCount == 1 disables rewind on the first page. An unknown type sets
        /// TotalPageCount to 0, so UpdateNavigationButtons disables both buttons.
        /// </summary>
        private void DisplayDocument(ImageView imgView)
        {
            if (DocumentExtension.Contains(PdfExtension))
            {
                imgView.Visibility = global::Android.Views.ViewStates.Gone;
                Task.Run(() => ShowPDF(PageCount == 1)); 
            }
            else if (ImageExtensions.Any(ext => DocumentExtension.Contains(ext)))
            {
                DisplayImage(imgView);
            }
            else
            {
                TotalPageCount = 0;
                pdfView.Visibility = global::Android.Views.ViewStates.Gone;
                errorTextView.Visibility = global::Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Images always count as a single page. The bitmap is stretched to the full screen height
        /// and to the screen width, or half of it in landscape, without keeping its aspect ratio.
        /// For example, a 1920x1080 landscape screen gives 960x1080.
        /// </summary>
        private void DisplayImage(ImageView imgView)
        {
            PageCount = 1;
            TotalPageCount = 1;
            pdfView.Visibility = global::Android.Views.ViewStates.Gone;
            imgView.Visibility = global::Android.Views.ViewStates.Visible;

            var displayMetrics = Resources.DisplayMetrics;
            var bitmap = BitmapFactory.DecodeByteArray(SelectedDoc.Content, 0, SelectedDoc.Content.Length);
            var imgWidth = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape
                ? displayMetrics.WidthPixels / 2
                : displayMetrics.WidthPixels;
            var imgHeight = displayMetrics.HeightPixels;
            bitmap = Bitmap.CreateScaledBitmap(bitmap, imgWidth, imgHeight, true);

            var pgNum = base.FindViewById<TextView>(Resource.Id.pageNumber);
            pgNum.Text = $"{PageCount.ToString()} / {TotalPageCount.ToString()}";

            imgView.SetImageBitmap(bitmap);
        }

        /// <summary>
        /// Only handles documents with at most one page. For multi-page PDFs the button states come
        /// from ResetSelectionIfChanged and UpdatePageNavigationState, which may run after this
        /// because the PDF is drawn from a task.
        /// </summary>
        private void UpdateNavigationButtons()
        {
            if (TotalPageCount <= 1)
            {
                forwardImg.SetBackgroundColor(new global::Android.Graphics.Color(
                    ContextCompat.GetColor(this, Resource.Color.hardhat)));
                forwardImg.Enabled = false;
                rewindImg.SetBackgroundColor(new global::Android.Graphics.Color(
                    ContextCompat.GetColor(this, Resource.Color.hardhat)));
                rewindImg.Enabled = false;
            }
        }
      

        /// <summary>
        /// All view changes happen on the UI thread. A drawing failure is logged, the PDF view is
        /// hidden and the error text is shown. The finally block still updates the page label and
        /// buttons.
        /// </summary>
        private void ShowPDF(bool isFirstPage)
        {
            RunOnUiThread(() =>
            {
                try
                {
                    pdfView.Visibility = global::Android.Views.ViewStates.Visible;
                    RenderPdfPage();
                }
                catch (Exception ex)
                {
                    global::Android.Util.Log.Error("DocumentView", $"Failed to render PDF page {PageCount}: {ex.Message}");
                    pdfView.Visibility = global::Android.Views.ViewStates.Gone;
                    errorTextView.Visibility = global::Android.Views.ViewStates.Visible;
                }
                finally
                {
                    UpdatePageNavigationState(isFirstPage);
                }
            });
        }

        /// <summary>
        /// Rewrites the content to a new temporary file for every page shown. PageCount is 1-based
        /// and OpenPage is 0-based, hence the minus one.
        /// </summary>
        private void RenderPdfPage()
        {
            var file = WritePdfToTempFile(SelectedDoc.Content);
            try
            {
                using (var fileDescriptor = ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly))
                using (var renderer = new PdfRenderer(fileDescriptor))
                using (var page = renderer.OpenPage(PageCount - 1))
                {
                    // Before layout the view reports zero size, so the display size is used
                    // instead.
                    int viewWidth = pdfView.Width > 0 ? pdfView.Width : Resources.DisplayMetrics.WidthPixels;
                    int viewHeight = pdfView.Height > 0 ? pdfView.Height : Resources.DisplayMetrics.HeightPixels;

                    int pageWidth = page.Width > 0 ? page.Width : viewWidth;
                    int pageHeight = page.Height > 0 ? page.Height : viewHeight;

                    // Portrait fits the page to the view width and landscape fits it to the
                    // height. For example, a view 1080 wide and a 612x792 page give scale 1.7647
                    // and a 1080x1397 bitmap.
                    float scale = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape
                        ? (float)viewHeight / pageHeight
                        : (float)viewWidth / pageWidth;
                    // The clamp to 1 keeps CreateBitmap from getting a zero size when scaling
                    // rounds down.
                    int width = Math.Max(1, (int)(pageWidth * scale));
                    int height = Math.Max(1, (int)(pageHeight * scale));

                    var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                    // A new ARGB bitmap is transparent, so this makes the areas the page leaves
                    // unpainted show white.
                    bitmap.EraseColor(global::Android.Graphics.Color.White);

                    page.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

                    // Frees the pixels of the page shown before. It must run before
                    // SetImageBitmap, because afterwards the view's drawable no longer points to
                    // the old bitmap.
                    RecycleOldBitmap();

                    pdfView.SetImageBitmap(bitmap);
                }
            }
            finally
            {
                file.Delete();
            }
        }

        private void RecycleOldBitmap()
        {
            var bitmapDrawable = pdfView.Drawable as global::Android.Graphics.Drawables.BitmapDrawable;
            var oldBitmap = bitmapDrawable?.Bitmap;
            if (oldBitmap != null && !oldBitmap.IsRecycled)
            {
                oldBitmap.Recycle();
            }
        }

        /// <summary>
        /// CreateTempFile gives a unique name in the cache directory on each call. DeleteOnExit is
        /// a fallback to the callers' explicit Delete.
        /// </summary>
        private Java.IO.File WritePdfToTempFile(byte[] content)
        {
            var file = Java.IO.File.CreateTempFile("pdf_tmp", ".pdf", CacheDir);
            file.DeleteOnExit();
            using (var outputStream = new Java.IO.FileOutputStream(file))
            {
                outputStream.Write(content);
            }
            return file;
        }

        /// <summary>
        /// Writes a label such as "2 / 5". Forward is disabled exactly when the current page equals
        /// the total. Rewind is only ever disabled here; the forward click re-enables it.
        /// </summary>
        private void UpdatePageNavigationState(bool isFirstPage)
        {
            var pgNum = base.FindViewById<TextView>(Resource.Id.pageNumber);
            pgNum.Text = $"{PageCount.ToString()} / {TotalPageCount.ToString()}";

            if (isFirstPage)
            {
                rewindImg.SetBackgroundColor(new global::Android.Graphics.Color(
                    ContextCompat.GetColor(this, Resource.Color.hardhat)));
                rewindImg.Enabled = false;
            }

            bool isLastPage = PageCount == TotalPageCount;
            forwardImg.SetBackgroundColor(new global::Android.Graphics.Color(
                ContextCompat.GetColor(this, isLastPage ? Resource.Color.hardhat : Resource.Color.success)));
            forwardImg.Enabled = !isLastPage;
        }

        /// <summary>
        /// Status messages sent to this view are ignored.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }
    }
}
