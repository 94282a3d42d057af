/*
 * Base for the view models that collect the driver's documents. Each command photographs one
 * document type and uploads it, and UpdateJustificatoryState then recomputes IsJustificatoryFilled
 * from the local store. The flag is true only when every mandatory type has a stored record marked
 * as uploaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// The driver's documents, shared by the account page and the sign-up step: each command
    /// takes a photo of one document and uploads it (DriverService.UploadDocument).
    /// </summary>
    public abstract class JustificatoryVm : BaseVm
    {
        /// <summary>
        /// Document types the server must hold before the account can be validated; the RCP is
        /// optional.
        /// </summary>
        public static readonly string[] MandatoryDocumentTypes = { "Pro", "ADS", "DriverLicence", "GrayCard", "Assurance" };

        private bool _isJustificatoryFilled;

        /// <summary>
        /// Each read of these properties builds a new command; the type string it passes also
        /// starts the photo's file name.
        /// </summary>
        public Command OpenCameraProCommand => new Command(async () => await TakeAndUploadDocument("Pro"));
        public Command OpenCameraADSCommand => new Command(async () => await TakeAndUploadDocument("ADS"));
        public Command OpenCameraDriverLicenceCommand => new Command(async () => await TakeAndUploadDocument("DriverLicence"));
        public Command OpenCameraGrayCardCommand => new Command(async () => await TakeAndUploadDocument("GrayCard"));
        public Command OpenCameraAssuranceCommand => new Command(async () => await TakeAndUploadDocument("Assurance"));
        public Command OpenCameraRCPCommand => new Command(async () => await TakeAndUploadDocument("RCP"));

        public bool IsJustificatoryFilled
        {
            get => _isJustificatoryFilled;
            set => SetValue(ref _isJustificatoryFilled, value);
        }

        public string JustificatoryValidationMessage => "Merci de fournir tous les justificatifs obligatoires";

        protected void UpdateJustificatoryState()
        {
            // Records are found by using the type string as the key. A missing record gives null,
            // which fails the == true test, so four uploaded documents out of five leave the flag
            // false; RCP is never checked.
            IsJustificatoryFilled = MandatoryDocumentTypes.All(type => TkCtx.Db.Find<DriverDocumentDto>(type)?.IsUploaded == true);
        }

        private async Task TakeAndUploadDocument(string type)
        {
            var media = Plugin.Media.CrossMedia.Current;
            // The plugin is initialized before its camera flags are read.
            await media.Initialize();

            if (!media.IsCameraAvailable || !media.IsTakePhotoSupported)
            {
                await TkPage.DisplayAlert("", "La prise de photo n'est pas supportée.", "OK");
                return;
            }

            // The name is the type, an underscore, then the GUID's 32 hex digits without hyphens,
            // then ".jpg", e.g. "ADS_" followed by those digits.
            var fileName = $"{type}_{Guid.NewGuid().ToString().Replace("-", "")}.jpg";
            var document = new DriverDocumentDto { Type = type, MimeType = "image/jpeg", Filename = fileName };
            try
            {
                var file = await media.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                {
                    Directory = "Justificatory photos",
                    Name = fileName,
                    CompressionQuality = 30
                });

                // Null means the driver cancelled: nothing is sent.
                if (file == null)
                    return;

                // The whole photo is copied into memory as the document's Content. A failure while
                // taking or reading it shows the exception's message and ends without uploading.
                using (var memoryStream = new MemoryStream())
                {
                    using (var stream = file.GetStream())
                        stream.CopyTo(memoryStream);
                    document.Content = memoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                await TkPage.DisplayAlert("Erreur", ex.Message, "Fermer");
                return;
            }

            // The loader covers only the upload. On success the flag is recomputed from the store
            // rather than from the upload result; on failure it is left as it was.
            LoaderView.Pop();
            var uploaded = await TkCtx.DriverService.UploadDocument(document);
            LoaderView.Dismiss();
            if (!uploaded)
            {
                await TkPage.DisplayAlert("Erreur", "L'envoi du document a échoué, merci de réessayer.", "OK");
                return;
            }
            UpdateJustificatoryState();
        }
    }
}
