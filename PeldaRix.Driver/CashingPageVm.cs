/*
 * Backs a driver's cashing screen. It loads the account balance, requests a cashout, and gathers a
 * holder name, an IBAN and three document photos for upload. Each of the three photo commands sets
 * _selectedDoc and then calls OpenCamera, which reads that field to name the file and to choose
 * the slot of the shared _docsUploadDto that receives the base64 JPEG. GoValidate checks that both
 * text fields and all three photo slots are filled, copies the text into the same DTO and uploads
 * it. On success it marks the stored user credentials as having uploaded payment documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class CashingPageVm : BaseVm
    {
        private double _balance;
        private string _holder;
        private string _iban;
        /// <summary>
        /// One DTO instance is shared: OpenCamera fills its photo fields, and GoValidate adds the
        /// holder and IBAN and sends it. A new photo of the same kind replaces the previous one,
        /// and photos stay in it after a failed attempt.
        /// </summary>
        private ComNPayDocsUploadDto _docsUploadDto = new ComNPayDocsUploadDto();
        /// <summary>
        /// Each photo command sets this just before calling OpenCamera, which reads it both for the
        /// file name and for its switch.
        /// </summary>
        private string _selectedDoc = "";

        private bool _ibanInfosIsExpandable = true;
        private string _notExpandableMessage = "Vous pourrez renseigner ces informations après avoir reçu votre 1er paiement sur SOLVAVAN. Vous pouvez déjà recevoir des courses.";

        public CashingPageVm()
        {
            // The balance is fetched asynchronously on the main thread, so the constructor returns
            // at once and Balance stays 0 until GetBalance completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Balance = await TkCtx.DriverService.GetBalance();
            });
        }


        public double Balance
        {
            get => _balance;
            set => SetValue(ref _balance, value);
        }

        public bool IbanInfosIsExpandable
        {
            get => _ibanInfosIsExpandable;
            set => SetValue(ref _ibanInfosIsExpandable, value);
        }
        public string NotExpandableMessage
        {
            get => _notExpandableMessage;
            set => SetValue(ref _notExpandableMessage, value);
        }
        public string Holder
        {
            get => _holder;
            set => SetValue(ref _holder, value);
        }
        public string IBAN
        {
            get => _iban;
            set => SetValue(ref _iban, value);
        }

        /// <summary>
        /// Each read of this property builds a new Command. A false result from MakeCashout shows
        /// an error alert and returns before the success alert.
        /// </summary>
        public Command GoTransfert => new Command(async () =>
        {
            if (await TkCtx.DriverService.MakeCashout() == false)
            {
                await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, celà se produit\n\n- Si vous n'avez pas renseigner vos informations de transfert\n- Si vos documents sont en cours de validation", "OK");
                return;
            }
            await TkPage.DisplayAlert("", "Votre transfert à été effectué correctement.", "OK");
        });

        public Command GoSendIBAN => new Command(async () =>
        {
            _selectedDoc = "IBAN";
            await OpenCamera();
        });

        public Command GoSendCNI => new Command(async () =>
        {
            _selectedDoc = "CNI";
            await OpenCamera();
        });

        public Command GoSendCNIBack => new Command(async () =>
        {
            _selectedDoc = "CNI_Back";
            await OpenCamera();
        });

        public Command GoValidate => new Command(async () =>
        {
            // LoaderView.Pop runs before the checks, and each of the three exits below ends with
            // LoaderView.Dismiss.
            LoaderView.Pop();

            // Messages accumulate one line per missing item. For example, an empty holder and no
            // back photo give a two-line alert, and nothing is uploaded.
            string errorMessage = "";
            if (Holder == null || string.IsNullOrEmpty(Holder)) errorMessage += $"Veuillez remplir le champ du titulaire\n";
            if (IBAN == null || string.IsNullOrEmpty(IBAN)) errorMessage += $"Veuillez remplir le champ de l'IBAN\n";
            if (_docsUploadDto.IbanDocumentBase64 == null || string.IsNullOrEmpty(_docsUploadDto.IbanDocumentBase64)) errorMessage += $"Veuillez fournir une photographie de votre IBAN\n";
            if (_docsUploadDto.IdentityDocumentBase64 == null || string.IsNullOrEmpty(_docsUploadDto.IdentityDocumentBase64)) errorMessage += $"Veuillez fournir une photographie de votre carte national d'identité\n";
            if (_docsUploadDto.IdentityBackDocumentBase64 == null || string.IsNullOrEmpty(_docsUploadDto.IdentityBackDocumentBase64)) errorMessage += $"Veuillez fournir une photographie du verso de votre carte national d'identité\n";

            if (!string.IsNullOrEmpty(errorMessage))
            {
                await TkPage.DisplayAlert("Erreur", errorMessage, "OK");
                LoaderView.Dismiss();
                return;
            }

            _docsUploadDto.HolderName = this.Holder;
            _docsUploadDto.Iban = this.IBAN;

            var response = await TkCtx.DriverService.UploadComNPayDocuments(_docsUploadDto);

            if (!response)
            {
                await TkPage.DisplayAlert("Erreur", $"Une erreur est survenue, merci de réessayer ultérieurement.", "OK");
                LoaderView.Dismiss();
                return;
            }

            // This is reached only after a successful upload. The flag is set on the first stored
            // UserCredentialsDto record inside TkCtx.Db.Write.
            var user = TkCtx.Db.All<UserCredentialsDto>().First();

            TkCtx.Db.Write(() =>
            {
                user.PaymentDocumentsUploaded = true;
            });

            LoaderView.Dismiss();
        });

        private async Task OpenCamera()
        {
            var media = Plugin.Media.CrossMedia.Current;
            // Initialize is awaited before the availability flags below are read.
            await media.Initialize();

            // Stops when no camera can take the photo.
            if (!media.IsCameraAvailable || !media.IsTakePhotoSupported)
            {
                await TkPage.DisplayAlert("", "La prise de photo n'est pas supportée.", "OK");
                return;
            }
            try
            {
                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                {
                    Directory = "Justificatory photos",
                    Name = $"{_selectedDoc}_{Guid.NewGuid().ToString().Replace("-", "")}.jpg".Replace(" ", ""),
                    CompressionQuality = 30
                });

                // A null file leaves the DTO unchanged.
                if (file == null)
                    return;

                using (var memoryStream = new MemoryStream())
                {
                    using (var stream = file.GetStream())
                        stream.CopyTo(memoryStream);
                    // The whole photo is copied into memory and then encoded as one base64 string.
                    // Every case sets the MIME type to image/jpeg.
                    string docBase64 = Convert.ToBase64String(memoryStream.ToArray());

                    switch (_selectedDoc)
                    {
                        case "IBAN":
                            _docsUploadDto.IbanDocumentMimeType = "image/jpeg";
                            _docsUploadDto.IbanDocumentBase64 = docBase64;
                            break;
                        case "CNI":
                            _docsUploadDto.IdentityDocumentMimeType = "image/jpeg";
                            _docsUploadDto.IdentityDocumentBase64 = docBase64;
                            break;
                        case "CNI_Back":
                            _docsUploadDto.IdentityBackDocumentMimeType = "image/jpeg";
                            _docsUploadDto.IdentityBackDocumentBase64 = docBase64;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown in an alert only on iOS; on other platforms they are
                // swallowed and the DTO keeps its previous content.
                if (Device.RuntimePlatform == "iOS")
                {
                    await TkPage.DisplayAlert("Erreur", ex.Message, "Fermer");
                }
            }
        }
    }
}
