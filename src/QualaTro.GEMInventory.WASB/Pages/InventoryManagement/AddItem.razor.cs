/*
 * Code-behind for the authorized add-item page, which gathers a new inventory item's details and
 * files, checks them, and sends them as one add request. On load it reads the signed-in user and
 * the stored username, loads that user's friends for the partner choice, and applies the current
 * item type so the ID prefix and gem-category lock are set. The file handlers convert the key
 * image and extra images to Base64 in component state and upload a video ahead of time,
 * remembering the stored file name. OnAddItem checks the required fields in a fixed order, builds
 * the item, ownership, optional partnership and image records from that shared state, and reports
 * the service's per-part results through a dialog.
 */
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Data;
using QualaTro.GEMInventory.WASB.Services;
using Blazored.LocalStorage;
using MudBlazor;
using System.Security.Claims;
using QualaTro.GEMInventory.WASB.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Headers;

namespace QualaTro.GEMInventory.WASB.Pages.InventoryManagement
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/add-item")]
    public partial class AddItem
    {
        /// <summary>
        /// Breadcrumb trail shown above the form; the last entry is the current page, so it is
        /// disabled and is not a link.
        /// </summary>
        private List<BreadcrumbItem> BreadcrumbItems = new List<BreadcrumbItem>() {
        new BreadcrumbItem("Home", href: "home", disabled: false),
        new BreadcrumbItem("Inventory", href: "inventory", disabled: false),
        new BreadcrumbItem("Add Item", href: "add-item", disabled: true),
    };

        /// <summary>
        /// Signed-in principal, read from the cascaded authentication state during initialization.
        /// </summary>
        public ClaimsPrincipal user;
        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [CascadingParameter] public Task<AuthenticationState> AuthenticationStateTask { get; set; }
        [Inject] public IUserService UserService { get; set; }
        [Inject] public IInventoryService InventoryService { get; set; }
        [Inject] IDialogService DialogService { get; set; }
        [Inject] IImageService ImageService { get; set; }

        /// <summary>
        /// Friends of the logged-in user offered as partnership partners; it stays empty when the
        /// lookup returns nothing or fails.
        /// </summary>
        public List<Friend> Friends { get; set; } = new List<Friend>();

        public ItemType SelectedItemType { get; set; }
        /// <summary>
        /// Full identifier sent to the service: the type prefix joined to the generated ID, for
        /// example "G-" plus "123" gives "G-123".
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// Generated part of the identifier without its prefix; OnAddItem only checks that this is
        /// non-empty, but it saves ItemID.
        /// </summary>
        public string ID { get; set; }
        public string IDPrefix { get; set; }
        public string Description { get; set; }
        public string Remarks { get; set; }
        public double OriginalWeightInCarat { get; set; }
        public double CurrentWeightInCarat { get; set; }

        public bool HidePriceWhenDisplay { get; set; }
        public GemCategory SelectedGemCategory { get; set; } = GemCategory.Unknown;
        public string ItemColor { get; set; }
        public string KeyImageBase64String { get; set; }
        public string CounrtyOfOrigin { get; set; }
        public string LocationOfOrigin { get; set; }
        public bool HasAPartnership { get; set; }
        public string PartnershipID { get; set; }
        public int PartnershipPercentage { get; set; }
        /// <summary>
        /// A single state selection fills both CurrentState and OriginalState of the new item,
        /// since a newly added item has not changed yet.
        /// </summary>
        public ItemState SelectedCurrentState { get; set; } = ItemState.Raw;
        /// <summary>
        /// Cost and Price are kept as text for the inputs; only Price is parsed and range-checked
        /// in OnAddItem, while Cost is sent as typed.
        /// </summary>
        public string Cost { get; set; } = "0.00";
        public string Price { get; set; } = "0.00";
        public Shape SelectedShape { get; set; } = Shape.Unknown;
        public Intensity SelectedIntensity { get; set; } = Intensity.Unknown;
        public Clarity SelectedClarity { get; set; } = Clarity.Unknown;
        public Treatment SelectedTreatment { get; set; }
        public double ItemLength { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
        public bool HasCertificate { get; set; }
        public string CertificateID { get; set; }
        /// <summary>
        /// Set by the key-image handler; OnAddItem only checks that this is non-null, and the
        /// Base64 text it sends comes from KeyImageBase64String.
        /// </summary>
        public IBrowserFile KeyImageFile { get; set; }
        public string UploadedVideoFileName { get; set; }
        public string ChoosedVideoFileName { get; set; }
        /// <summary>
        /// Read limit for video and byte-conversion streams: 1024 * 1024 * 100 = 104,857,600 bytes,
        /// that is 100 MiB.
        /// </summary>
        private long _maxFileSize = 1024 * 1024 * 100;
        /// <summary>
        /// Extra images, already converted to Base64, that become the item's additional image
        /// records on save.
        /// </summary>
        public List<ImageSelectData> ImageFiles { get; set; } = new List<ImageSelectData>();
        public string ErrorMessage { get; set; }
        public string WarningMessage { get; set; }
        public string ImageSizeErrorMessage { get; set; }
        public string LoggedUser { get; set; }

        public bool DisableGemCategorySelection { get; set; } = false;
        public bool NoFriends { get; set; }
        public bool IsLoading { get; set; } = false;
        public string LoadingMessage { get; set; }
        /// <summary>
        /// Three states: null means no video has been uploaded on this page, true means the service
        /// stored it, false means the service answered but did not store it.
        /// </summary>
        public bool? IsVideoFileUploaded { get; set; }

        #region Initialize

        /// <summary>
        /// Runs once when the component starts, before the form is usable; the loading overlay
        /// covers the asynchronous lookups.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            LoadingMessage = "PROCESSING PLEASE WAIT";

            user = (await AuthenticationStateTask).User;
            // An unauthenticated user is sent to the login page; IsLoading is still cleared at the
            // end of the method on that path.
            if (user.Identity.IsAuthenticated == false)
            {
                NavigationManager.NavigateTo("login", false);
            }
            else
            {
                HasAPartnership = false;
                HasCertificate = false;
                HidePriceWhenDisplay = false;
                // Uses the username kept in browser local storage, not the claims principal, as
                // the user name for friends, ownership and AddedBy.
                LoggedUser = await LocalStorage.GetItemAsync<string>("username");
                // Starting partnership share offered in the form when a partner is added.
                PartnershipPercentage = 5;
                try
                {
                    IsVideoFileUploaded = null;
                    // A null response leaves NoFriends at its default false and Friends empty;
                    // only an empty list or an exception sets NoFriends.
                    var friendes = await UserService.GetFriends(LoggedUser);
                    if (friendes != null)
                    {
                        if(friendes.Friends.Count > 0)
                        {
                            NoFriends = false;
                            Friends = friendes.Friends;
                        }
                        else
                        {
                            NoFriends = true;

                        }

                    }
                }
                catch (Exception)
                {
                    NoFriends = true;
                }

                // Applies the starting value of SelectedItemType so IDPrefix and
                // DisableGemCategorySelection match the selection before the user changes it.
                OnItemTypeChanged(SelectedItemType);
            }

            IsLoading = false;
        }

        #endregion


        #region File Upload

        /// <summary>
        /// Reads each chosen image into memory as Base64 and adds it to ImageFiles; files over
        /// 512,000 bytes are skipped, not rejected as a batch.
        /// </summary>
        private async Task UploadImageFiles(IReadOnlyList<IBrowserFile> files)
        {
            // Clears any earlier message, so only sizes from this selection decide whether the
            // warning shows.
            ImageSizeErrorMessage = null;
            foreach (var file in files)
            {
                // Example: for a 600,000-byte file and a 400,000-byte file, the first is skipped
                // and sets the warning, the second is still added, and the warning stays set.
                if (file.Size > 512000)
                {
                    ImageSizeErrorMessage = "Please select images which size less than or equal 500KB";
                    continue;
                }
                byte[] _buffer = new byte[file.Size];
                // The stream limit equals the size check above, so OpenReadStream does not reject
                // a file that passed it.
                await using var stream = file.OpenReadStream(512000);
                // ReadExactlyAsync fills the whole buffer, which was sized to file.Size, so the
                // Base64 text covers the complete file.
                await stream.ReadExactlyAsync(_buffer);
                var base64String = Convert.ToBase64String(_buffer);
                var selecedImage = new ImageSelectData()
                {
                    Name = file.Name,
                    Size = file.Size,
                    Image = base64String
                };
                ImageFiles.Add(selecedImage);
            }
        }

        /// <summary>
        /// Stores the chosen key image and converts it to Base64 when it is at most 5,242,880 bytes
        /// (5 MiB).
        /// </summary>
        private async Task UploadKeyImageFile(IBrowserFile file)
        {
            ImageSizeErrorMessage = null;
            // The file reference is stored before the size check, so OnAddItem's key-image check
            // passes for any chosen file, while KeyImageBase64String is only replaced when the
            // size passes.
            KeyImageFile = file;
            if (KeyImageFile.Size > 5242880)
            {
                ImageSizeErrorMessage = "Please select an image which size less than or equal 5MB";
                return;
            }
            byte[] _buffer = new byte[file.Size];
            await using var stream = file.OpenReadStream(5242880);
            await stream.ReadExactlyAsync(_buffer);
            KeyImageBase64String = Convert.ToBase64String(_buffer);
        }       
        
        /// <summary>
        /// Uploads the video at once through the image service, saved under the current item ID, so
        /// that OnAddItem only has to send the stored file name.
        /// </summary>
        private async Task UploadVideoFile(IBrowserFile file)
        {
            IsLoading = true;
            LoadingMessage = "UPLOADING THE VIDEO, PLEASE WAIT";
            try
            {
                using var fileContent = new MultipartFormDataContent();
                // The stream may read up to _maxFileSize; the multipart content that owns it is
                // disposed when the method leaves the try block.
                var _streamContent = new StreamContent(file.OpenReadStream(_maxFileSize));
                _streamContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                // The extension is the text after the last dot, for example "clip.final.mp4" gives
                // "mp4", which with ItemID "G-123" gives "G-123.mp4".
                var ext = file.Name.Split('.').Last();
                // The name uses ItemID as it is at upload time, so generating an ID first ties the
                // stored file to the item.
                var fileName = ItemID + "." + ext;
                fileContent.Add(
                    content: _streamContent,
                    name: "file",
                    fileName: fileName);
                var result = await ImageService.UploadImage(fileContent);
                // A null result leaves IsVideoFileUploaded and the file names unchanged, so an
                // earlier successful upload still counts on save.
                if(result != null)
                {
                    if (result.Uploaded)
                    {
                        IsVideoFileUploaded = true;
                        UploadedVideoFileName = result.FileName;
                        ChoosedVideoFileName = file.Name;
                    }
                    else
                    {
                        IsVideoFileUploaded = false;
                    }
                }
            }
            catch (Exception)
            {
                // After an exception IsVideoFileUploaded keeps its earlier value; only
                // ErrorMessage shows that this upload failed.
                ErrorMessage = "Something went wrong while uploading the video file";
            }
            IsLoading = false;
        }

        /// <summary>
        /// Reads a whole browser file into a byte array of its exact size, up to _maxFileSize, and
        /// returns null when no file is given.
        /// </summary>
        private async Task<byte[]> ConvertFileToByte(IBrowserFile file)
        {
            if (file != null)
            {
                byte[] _buffer = new byte[file.Size];
                await using var stream = file.OpenReadStream(_maxFileSize);
                await stream.ReadExactlyAsync(_buffer);
                return _buffer;
            }

            return null;
        }

        #endregion

        #region Operations

        /// <summary>
        /// Builds the item ID from the prefix selected at this moment; changing the item type later
        /// does not change ItemID until this runs again.
        /// </summary>
        private void OnGenerateID()
        {
            ID = Extensions.GenerateID();
            ItemID = IDPrefix + ID;
        }

        /// <summary>
        /// Checks, in order, ID, description, color, current weight above zero, a price that parses
        /// and is above zero, and a key image; the first failure sets WarningMessage and nothing is
        /// sent.
        /// </summary>
        private async Task OnAddItem()
        {
            IsLoading = true;
            LoadingMessage = "ADDING ITEM, HOLD ON";
            ErrorMessage = null;
            WarningMessage = null;
            try
            {
                // Checks the generated part ID, while the record saved below uses ItemID.
                if (string.IsNullOrEmpty(ID) == false)
                {
                    if (string.IsNullOrEmpty(Description) == false)
                    {
                        if (string.IsNullOrEmpty(ItemColor) == false)
                        {
                            if (CurrentWeightInCarat > 0)
                            {
                                var price = 0.00;

                                // Parsing follows the current culture; for example "abc" fails
                                // here with the valid-price warning, and the default "0.00" parses
                                // but fails the zero check below.
                                if (double.TryParse(Price, out price))
                                {
                                    if (price > 0.00)
                                    {
                                        if (KeyImageFile != null)
                                        {
                                            var insertItemRequest = new AddInventoryRequest();
                                            // Each enum choice for clarity, intensity and
                                            // treatment is sent as its name text, while type,
                                            // category, shape and state keep their enum values.
                                            insertItemRequest.NewInventoryItem = new InventoryItem()
                                            {
                                                AddedBy = LoggedUser,
                                                AddedDateTime = DateTime.Now,
                                                Color = ItemColor,
                                                Description = Description,
                                                GemCategory = SelectedGemCategory,
                                                HidePriceWhenDisplay = HidePriceWhenDisplay,
                                                ID = ItemID,
                                                Image = KeyImageBase64String,
                                                Price = Price,
                                                Cost = Cost,
                                                Shape = SelectedShape,
                                                Type = SelectedItemType,
                                                CurrentWeightInCarat = CurrentWeightInCarat,
                                                OriginalWeightInCarat = OriginalWeightInCarat,
                                                CurrentState = SelectedCurrentState,
                                                OriginalState = SelectedCurrentState,
                                                LocationOfOrigin = LocationOfOrigin,
                                                CounrtyOfOrigin = CounrtyOfOrigin,
                                                HasAPartnership = HasAPartnership,
                                                PartnershipID = HasAPartnership ? PartnershipID : string.Empty,
                                                Clarity = SelectedClarity.ToString(),
                                                Intensity = SelectedIntensity.ToString(),
                                                Treatment = SelectedTreatment.ToString(),
                                                Size = $"{ItemLength} mm x {ItemWidth} mm x {ItemHeight} mm",
                                                HasCertificate = HasCertificate,
                                                CertificateID = HasCertificate ? CertificateID : string.Empty
                                            };

                                            // Every new item gets an ownership record naming the
                                            // logged-in user as first owner with no previous
                                            // owner.
                                            insertItemRequest.NewInventoryItemOwnership = new AddOwnershipRequst()
                                            {
                                                ItemId = ItemID,
                                                CurrentOwner = LoggedUser,
                                                OwnedDate = DateTime.Now,
                                                OwnershipStatus = "BY_ADDING",
                                                PreviousOwner = null,
                                            };

                                            // The partnership record is only created when the
                                            // switch is on; otherwise that part of the request is
                                            // left unset.
                                            if (HasAPartnership)
                                            {
                                                insertItemRequest.NewInventoryItemPartnership = new AddPartnershipRequest()
                                                {
                                                    ItemID = ItemID,
                                                    PartnerID = PartnershipID,
                                                    Presentage = PartnershipPercentage,
                                                    Status = "ASSIGNED",
                                                    AddedDatetime = DateTime.Now
                                                };
                                            }
                                            // Only a video the service reported as stored is
                                            // linked; a failed or missing upload sends a null
                                            // path.
                                            if (IsVideoFileUploaded == true)
                                            {
                                                insertItemRequest.NewInventoryItem.VideoFilePath = UploadedVideoFileName;
                                            }
                                            else
                                            {
                                                insertItemRequest.NewInventoryItem.VideoFilePath = null;
                                            }
                                            // The image list is only created when extra images
                                            // exist; otherwise it stays unset on the request.
                                            if (ImageFiles.Count > 0)
                                            {
                                                insertItemRequest.NewInventoryItemImages = new List<InventoryItemImage>();
                                                foreach (var image in ImageFiles)
                                                {
                                                    insertItemRequest.NewInventoryItemImages.Add(new InventoryItemImage()
                                                    {
                                                        ItemId = ItemID,
                                                        ItemImage = image.Image
                                                    });
                                                }
                                            }


                                            var addItemResult = await InventoryService.Add(insertItemRequest);
                                            if (addItemResult != null)
                                            {
                                                // The overlay is cleared before any dialog is
                                                // awaited so the message box is not hidden behind
                                                // it.
                                                IsLoading = false;
                                                if (addItemResult.StatusCode == System.Net.HttpStatusCode.OK)
                                                {
                                                    // OverallResult true means every part succeeded;
                                                    // otherwise the parts are checked in the order item,
                                                    // ownership, partnership, video, notification, and
                                                    // the first false one chooses the message.
                                                    if (addItemResult.OverallResult)
                                                    {
                                                        await ShowMessageBox("Success", "New Item: " + ItemID + " successfuly added.");
                                                    }
                                                    else
                                                    {
                                                        // Only a failed item insert counts as a full
                                                        // failure; every later failed part is reported as a
                                                        // partial success that names the step to retry.
                                                        if (addItemResult.InsertItemResult)
                                                        {
                                                            if (addItemResult.InsertOwnershipResult)
                                                            {
                                                                if (addItemResult.InsertPartnershipResult)
                                                                {
                                                                    if (addItemResult.InsertItemVideoResult)
                                                                    {
                                                                        if (addItemResult.NotifyPartnershipResult)
                                                                            await ShowMessageBox("Success", "New Item: " + ItemID + " successfuly added.");
                                                                        else
                                                                            await ShowMessageBox("Partially Succeed", "New Item: " + ItemID + " successfuly added. But, unable to notify to partner due to notification service issue. Please notify partner manually from manage inventory function.");
                                                                    }
                                                                    else
                                                                    {
                                                                        await ShowMessageBox("Partially Succeed", "New Item: " + ItemID + " successfuly added. But, unable to upload the attached video. please re-try from edit item function.");
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    await ShowMessageBox("Partially Succeed", "New Item: " + ItemID + " successfuly added. But, unable to add partnership data. please re-try from manage partnership function.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                await ShowMessageBox("Partially Succeed", "New Item: " + ItemID + " successfuly added. But, unable to add ownership dats. please contact support.");
                                                            }

                                                        }
                                                        else
                                                        {
                                                            ErrorMessage = "Unable to add item Item ID: " + ItemID + ".";
                                                        }

                                                    }


                                                }
                                                else
                                                {
                                                    // A non-OK status is shown with its code and, when
                                                    // present, the service's message text.
                                                    if (addItemResult.Message != null)
                                                    {
                                                        ErrorMessage = $"Unable to add item Item ID: {ItemID}. Reason: {addItemResult.StatusCode}, Message: {addItemResult.Message}";
                                                    }
                                                    else
                                                    {
                                                        ErrorMessage = $"Unable to add item Item ID: {ItemID}. Reason: {addItemResult.StatusCode}";
                                                    }

                                                }

                                            }
                                            else
                                            {
                                                IsLoading = false;
                                                ErrorMessage = "Unable to add item Item ID: " + ItemID + ".";
                                            }
                                        }
                                        else
                                        {
                                            IsLoading = false;
                                            WarningMessage = "New item must has a key image.";
                                        }

                                    }
                                    else
                                    {
                                        IsLoading = false;
                                        WarningMessage = "Price must be grater than zero";
                                    }
                                }
                                else
                                {
                                    IsLoading = false;
                                    WarningMessage = "Enter v`alid price";
                                }
                            }
                            else
                            {
                                IsLoading = false;
                                WarningMessage = "Weight must be grater than zero";
                            }
                        }
                        else
                        {
                            IsLoading = false;
                            WarningMessage = "New item must has a color.";
                        }
                    }
                    else
                    {
                        IsLoading = false;
                        WarningMessage = "New item must has a description.";
                    }
                }
                else
                {
                    IsLoading = false;
                    WarningMessage = "New item must has an ID. Please click Generate ID to generate an ID";
                }
            }
            catch (Exception)
            {
                // Any exception during the checks, request building or the call clears the overlay
                // and shows a generic error.
                IsLoading = false;
                ErrorMessage = "Something went wrong while adding the new item";
            }

        }

        /// <summary>
        /// Stores the chosen type and sets the ID prefix and whether gem category can be chosen;
        /// only Gem leaves the category selectable.
        /// </summary>
        private void OnItemTypeChanged(ItemType value)
        {
            SelectedItemType = value;
            switch (value)
            {
                case ItemType.Gem:
                    DisableGemCategorySelection = false;
                    IDPrefix = "G-";
                    break;
                case ItemType.Diamond:
                    DisableGemCategorySelection = true;
                    IDPrefix = "D-";
                    break;
                case ItemType.Jewelry:
                    DisableGemCategorySelection = true;
                    IDPrefix = "J-";
                    break;
                // Other types lock the category and keep the earlier prefix unchanged.
                default:
                    DisableGemCategorySelection = true;
                    break;
            }
        }

        /// <summary>
        /// Shows a result dialog with no cancel button: "Redirect to Inventory" returns true and
        /// leaves the page, while "Add More" keeps the page and all entered values.
        /// </summary>
        async Task ShowMessageBox(string title, string message)
        {
            var options = new DialogOptions()
            {
                FullWidth = true,
            };
            bool? result = await DialogService.ShowMessageBox(
                 title,
                 message,
                 yesText: "Redirect to Inventory", cancelText: null, noText: "Add More", options: options);

            if (result == true)
            {
                NavigationManager.NavigateTo("/inventory", false);
            }

        }

        #endregion
    }

}
