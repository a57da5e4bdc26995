/*
 * Loads one inventory item by the route's ItemID, lets a signed-in user change its fields, and
 * sends a rebuilt item back through the inventory service. OnInitializedAsync checks
 * authentication, reads the stored user name and fetches the item, then UpdateView copies it into
 * the page's bindable properties and turns the stored enum names and size text back into typed
 * values. The render tree is built by hand from small helpers. Each helper opens one MudBlazor
 * component and wires its Value and ValueChanged to a property setter, so every edit lands in the
 * page state. OnEditItem reads those same properties, validates them in a fixed order and builds a
 * new InventoryItem from them. IsLoading drives a full-screen overlay while loading or saving is
 * in progress.
 */
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages.InventoryManagement
{
    /// <summary>
    /// Access requires an authenticated user through the authorization system, and
    /// OnInitializedAsync also checks the identity itself, sending unauthenticated users to the
    /// login route.
    /// </summary>
    [Authorize]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/edit-item/{ItemID}")]
    public class EditItem : ComponentBase
    {
        /// <summary>
        /// Monospaced font applied to the ID and numeric fields so their digits line up.
        /// </summary>
        private const string NumberStyle = "font-family:'Roboto Mono','Helvetica','Arial','sans-serif'; font-size:16px";

        /// <summary>
        /// Holds the principal taken from the cascaded authentication state; it is set once in
        /// OnInitializedAsync.
        /// </summary>
        public System.Security.Claims.ClaimsPrincipal user;
        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Supplied by the authorization cascade and awaited once during initialization to get the
        /// current user.
        /// </summary>
        [CascadingParameter] public Task<AuthenticationState> AuthenticationStateTask { get; set; }
        [Inject] public IUserService UserService { get; set; }
        [Inject] public IInventoryService InventoryService { get; set; }
        [Inject] private IDialogService DialogService { get; set; }

        [Parameter] public String ItemID { get; set; }

        public ItemType SelectedItemType { get; set; }
        public string Description { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Kept as a plain double; UpdateView maps a missing original weight on the loaded item to
        /// 0.
        /// </summary>
        public double OriginalWeightInCarat { get; set; }
        public double CurrentWeightInCarat { get; set; }
        public bool HidePriceWhenDisplay { get; set; }
        public string ItemColor { get; set; }
        public string CounrtyOfOrigin { get; set; }
        public string LocationOfOrigin { get; set; }
        public Treatment SelectedTreatment { get; set; }
        /// <summary>
        /// Length, width and height in millimetres, parsed from the item's Size text on load and
        /// written back into one Size string on save.
        /// </summary>
        public double ItemLength { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
        public bool HasCertificate { get; set; }
        public string CertificateID { get; set; }
        public IBrowserFile KeyImageFile { get; set; }
        public IBrowserFile VideoFile { get; set; }
        /// <summary>
        /// ErrorMessage holds service failures and exceptions, and WarningMessage holds validation
        /// messages. AddMessages shows each one as an alert when it is non-empty, and OnEditItem
        /// clears both before each attempt.
        /// </summary>
        public string ErrorMessage { get; set; }
        public string WarningMessage { get; set; }
        public string LoggedUser { get; set; }
        public bool DisableGemCategorySelection { get; set; }
        /// <summary>
        /// Bound to the overlay's Visible parameter, so the spinner covers the page while this is
        /// true.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Fixed trail for the header; the last entry is built with the disabled flag set, so the
        /// current page is not a link.
        /// </summary>
        private List<BreadcrumbItem> BreadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", "home", false, null),
            new BreadcrumbItem("Inventory", "inventory", false, null),
            new BreadcrumbItem("Edit Item", "edit-item", true, null)
        };

        public List<Friend> Friends { get; set; } = new List<Friend>();
        /// <summary>
        /// These defaults fill the form only until UpdateView copies the loaded item over them.
        /// </summary>
        public GemCategory SelectedGemCategory { get; set; } = GemCategory.Other;
        public ItemState SelectedCurrentState { get; set; } = ItemState.Rough;
        public ItemState SelectedOriginalState { get; set; }
        /// <summary>
        /// Cost and Price stay as text, matching the string properties they are copied from and to
        /// on InventoryItem; only Price is parsed, and only when saving.
        /// </summary>
        public string Cost { get; set; } = "0.00";
        public string Price { get; set; } = "0.00";
        public Shape SelectedShape { get; set; } = Shape.Other;
        public Intensity SelectedIntensity { get; set; } = Intensity.Medium;
        public Clarity SelectedClarity { get; set; } = Clarity.Unknown;
        public IList<IBrowserFile> ImageFiles { get; set; } = new List<IBrowserFile>();

        /// <summary>
        /// Runs once when the page is initialized, raising the overlay before the first await so it
        /// shows while the authentication state, stored user name and item are fetched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            user = (await AuthenticationStateTask).User;
            if (!user.Identity.IsAuthenticated)
            {
                // Redirects without forcing a reload; the remaining lookups are skipped, but
                // IsLoading is still cleared below.
                NavigationManager.NavigateTo("login", false, false);
            }
            else
            {
                // The user name saved in browser local storage becomes ModifiedBy when the item is
                // saved.
                LoggedUser = await LocalStorage.GetItemAsync<string>("username");
                
                // The two tests together reject null, empty and whitespace-only IDs; an ID of "
                // " goes to the error route.
                if(!String.IsNullOrEmpty(ItemID) && !String.IsNullOrWhiteSpace(ItemID))
                {
                    // A null result is handled below. The call is not inside a try block, so any
                    // exception it throws leaves this method.
                    var item = await InventoryService.GetInventoryItem(ItemID);

                    if(item != null)
                    {
                        UpdateView(item);
                    }
                    else
                    {
                        string errorMessage = "Item is null. Please contact support";
                        // The message is placed into the route as a path segment for the error
                        // page.
                        NavigationManager.NavigateTo($"error/{errorMessage}", false, false);
                    }
                }
                else
                {
                    string errorMessage = "ItemID is empty or null. Please contact support";
                    NavigationManager.NavigateTo($"error/{errorMessage}", false, false);
                }
            }
            // Reached after every branch, including both redirects, whenever initialization
            // finishes without an exception.
            IsLoading = false;
        }
        /// <summary>
        /// Copies the loaded item into the bound properties so the form shows its current values.
        /// Clarity, Intensity and Treatment are stored as enum member names, the same form
        /// OnEditItem writes with ToString, so Enum.Parse turns them back. A name that is not a
        /// member, or a null, makes Enum.Parse throw.
        /// </summary>
        private void UpdateView(InventoryItem item)
        {
            ItemColor = item.Color;
            Description = item.Description;
            SelectedGemCategory = item.GemCategory;
            HidePriceWhenDisplay = item.HidePriceWhenDisplay;
            Price = item.Price;
            Cost = item.Cost;
            SelectedShape = item.Shape;
            SelectedItemType = item.Type;
            CurrentWeightInCarat = item.CurrentWeightInCarat;
            // A null original weight becomes 0 because this property cannot hold null.
            OriginalWeightInCarat = item.OriginalWeightInCarat != null ? item.OriginalWeightInCarat.Value : 0;
            SelectedCurrentState = item.CurrentState;
            SelectedOriginalState = item.OriginalState;
            LocationOfOrigin = item.LocationOfOrigin;
            CounrtyOfOrigin = item.CounrtyOfOrigin;
            SelectedClarity = (Clarity)Enum.Parse(typeof(Clarity), item.Clarity);
            SelectedIntensity = (Intensity)Enum.Parse(typeof(Intensity), item.Intensity);
            SelectedTreatment = (Treatment)Enum.Parse(typeof(Treatment), item.Treatment);
            // The Size text has the form OnEditItem writes: "2.5 mm x 3 mm x 1.2 mm" gives length
            // 2.5, width 3 and height 1.2.
            var size = CovertSizeToTuple(item.Size);
            ItemLength = size.Item1;
            ItemWidth = size.Item2;
            ItemHeight = size.Item3;
            HasCertificate = item.HasCertificate;
            // CertificateID is copied only when there is a certificate; otherwise it keeps its
            // current value, which is null on a freshly created page.
            if (HasCertificate)
            {
                CertificateID = item.CertificateID;
            }
        }

        /// <summary>
        /// Reverses the Size format built in OnEditItem. Removing " mm" from "2.5 mm x 3 mm x 1.2
        /// mm" leaves "2.5 x 3 x 1.2", and splitting on " x " gives three parts. Empty or
        /// whitespace input gives (0, 0, 0). Text with fewer than three parts makes the index
        /// access throw, and any part that does not parse becomes 0.
        /// </summary>
        private Tuple<double, double, double> CovertSizeToTuple(string size)
        {
            if (!String.IsNullOrEmpty(size) && !String.IsNullOrWhiteSpace(size))
            {
                var splits = size.Replace(" mm", string.Empty).Split(" x ");
                return new Tuple<double, double, double>(ConvertStringToDouble(splits[0]), ConvertStringToDouble(splits[1]), ConvertStringToDouble(splits[2]));
            }
            return new Tuple<double, double, double>(0, 0, 0);
        }

        /// <summary>
        /// Lenient parse: null, blank or unparseable text all yield 0 instead of throwing. Parsing
        /// uses the current culture, the same culture OnEditItem's string interpolation uses when
        /// writing the size.
        /// </summary>
        private double ConvertStringToDouble(string value)
        {
            if (!String.IsNullOrEmpty(value) && !String.IsNullOrWhiteSpace(value))
            {
                var result = 0.0;
                if (double.TryParse(value, out result))
                {
                    return result;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Handles the Edit Item button. Checks run in a fixed order: description, then color,
        /// current weight, whether the price parses, and whether it is above zero. The first
        /// failure sets WarningMessage and stops. When every check passes, a new InventoryItem is
        /// built from the page state and sent to the service. Each branch clears IsLoading itself,
        /// and any exception from building, sending or the dialog becomes the generic ErrorMessage.
        /// </summary>
        private async Task OnEditItem()
        {
            IsLoading = true;
            // Clearing both messages first means only the outcome of this attempt is shown.
            ErrorMessage = null;
            WarningMessage = null;
            var result = false;
            try
            {
                // IsNullOrEmpty lets whitespace-only text through, so a description of "  "
                // passes; the color check below behaves the same way.
                if (!string.IsNullOrEmpty(Description))
                {
                    if (!String.IsNullOrEmpty(ItemColor))
                    {
                        // Zero or negative weight fails: 0.0 shows the weight warning, while 0.01
                        // passes.
                        if (CurrentWeightInCarat > 0)
                        {
                            var price = 0.0;
                            // Only Price is parsed, using the current culture; Cost is sent
                            // unchecked. "abc" fails here, while "0.00" parses but fails the next
                            // check.
                            if (Double.TryParse(Price, out price))
                            {
                                if(price > 0)
                                {
                                    // ID reuses the route's ItemID, the same key used to load the
                                    // item; ModifiedDateTime takes the local clock.
                                    var editeditem = new InventoryItem()
                                    {
                                        ModifiedBy = LoggedUser,
                                        ModifiedDateTime = DateTime.Now,
                                        Color = ItemColor,
                                        Description = this.Description,
                                        GemCategory = SelectedGemCategory,
                                        HidePriceWhenDisplay = this.HidePriceWhenDisplay,
                                        ID = ItemID,
                                        Price = Price,
                                        Cost = Cost,
                                        Shape = SelectedShape,
                                        Type = SelectedItemType,
                                        CurrentWeightInCarat = CurrentWeightInCarat,
                                        OriginalWeightInCarat = OriginalWeightInCarat,
                                        CurrentState = SelectedCurrentState,
                                        OriginalState = SelectedOriginalState,
                                        LocationOfOrigin = LocationOfOrigin,
                                        CounrtyOfOrigin = CounrtyOfOrigin,
                                        Clarity = SelectedClarity.ToString(),
                                        Intensity = SelectedIntensity.ToString(),
                                        Treatment = SelectedTreatment.ToString(),
                                        Size = $"{ItemLength} mm x {ItemWidth} mm x {ItemHeight} mm",
                                        HasCertificate = this.HasCertificate,
                                        CertificateID = HasCertificate ? CertificateID : string.Empty,
                                        
                                    };

                                    // A true result opens the dialog, and false becomes an error
                                    // message.
                                    result = await InventoryService.EditItem(editeditem);
                                    if (result)
                                    {
                                        // The overlay is lowered before the dialog is awaited, so
                                        // it does not stay up behind the message box while the
                                        // user decides.
                                        IsLoading = false;
                                        await ShowMessageBox("Success", $"New Item: {ItemID} successfuly added.");
                                    }
                                    else
                                    {
                                        IsLoading = false;
                                        ErrorMessage = $"Unable to add item Item ID: {ItemID}.";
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
                                WarningMessage = "Enter valid price";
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
            catch (Exception)
            {
                IsLoading = false;
                // Any exception lands here and shows one generic message; the exception itself is
                // discarded.
                ErrorMessage = "Something went wrong while adding the new item";
            }
        }

        /// <summary>
        /// Shows a full-width dialog with a confirm button and a cancel button; passing null for
        /// noText leaves no middle button. MudBlazor returns true for the confirm button and null
        /// for cancel or dismissal. A non-null result therefore means the user chose to go to the
        /// inventory list.
        /// </summary>
        private async Task ShowMessageBox(string title, string message)
        {
            var options = new DialogOptions()
            {
                FullWidth = true
            };

            bool? result = await DialogService.ShowMessageBox(title, message, yesText: "Redirect to Inventory", noText: null, cancelText: "Add More", options: options);

            if (result != null)
            {
                NavigationManager.NavigateTo("/inventory", false, false);
            }
        }

        /// <summary>
        /// Builds the page as a MudGrid holding the breadcrumbs, the title, and a MudForm whose
        /// inner grid BuildFormFields fills, followed by the loading overlay. Each RenderFragment
        /// lambda has its own sequence numbering, which is why nested builders restart at 0. The
        /// outer grid items use 2, 10, 20 and 30, so the four numbers AddGridItem takes from each
        /// stay apart.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
            {
                AddGridItem(grid, 2, 12, null, item =>
                {
                    item.OpenComponent<MudBreadcrumbs>(0);
                    item.AddAttribute(1, "Items", BreadcrumbItems);
                    item.AddAttribute(2, "Separator", ">");
                    item.CloseComponent();
                });
                AddGridItem(grid, 10, 12, null, item =>
                {
                    item.OpenComponent<MudText>(0);
                    item.AddAttribute(1, "Typo", Typo.h4);
                    item.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(0, "Edit Item - ");
                        // The current ItemID follows the fixed "Edit Item - " heading text.
                        text.AddContent(1, ItemID);
                    }));
                    item.CloseComponent();
                });
                AddGridItem(grid, 20, 12, null, item =>
                {
                    item.OpenComponent<MudForm>(0);
                    item.AddAttribute(1, "ChildContent", (RenderFragment)(form =>
                    {
                        form.OpenComponent<MudGrid>(0);
                        form.AddAttribute(1, "ChildContent", (RenderFragment)BuildFormFields);
                        form.CloseComponent();
                    }));
                    item.CloseComponent();
                });
                grid.OpenComponent<MudItem>(30);
                // An empty grid item holding line breaks adds spacing below the form.
                grid.AddAttribute(31, "ChildContent", (RenderFragment)(item => item.AddMarkupContent(0, "<br>\r\n         <br>")));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            // The overlay sits outside the grid and shows while IsLoading is true. VisibleChanged
            // writes back into IsLoading, so a close coming from the overlay updates page state.
            builder.OpenComponent<MudOverlay>(40);
            builder.AddAttribute(41, "DarkBackground", true);
            builder.AddAttribute(42, "Absolute", false);
            builder.AddAttribute(43, "Visible", IsLoading);
            builder.AddAttribute(44, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsLoading = value));
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudPaper>(0);
                overlay.AddAttribute(1, "Outlined", true);
                overlay.AddAttribute(2, "Square", false);
                overlay.AddAttribute(3, "Class", "mud-black");
                overlay.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudStack>(0);
                    paper.AddAttribute(1, "Row", true);
                    paper.AddAttribute(2, "Class", "pa-4");
                    paper.AddAttribute(3, "AlignItems", AlignItems.Center);
                    paper.AddAttribute(4, "Justify", Justify.Center);
                    paper.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<MudProgressCircular>(0);
                        stack.AddAttribute(1, "Color", MudBlazor.Color.Secondary);
                        stack.AddAttribute(2, "Indeterminate", true);
                        stack.CloseComponent();
                        stack.OpenComponent<MudText>(3);
                        stack.AddAttribute(4, "Typo", Typo.button);
                        stack.AddAttribute(5, "Class", "mx-1");
                        stack.AddAttribute(6, "Style", "color:white");
                        stack.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "PROCESSING PLEASE WAIT")));
                        stack.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fills the form grid in on-screen order. Grid items sit 10 sequence numbers apart because
        /// AddGridItem uses sequence to sequence+3, and AddMessages at 0 and 240 takes two such
        /// blocks. Each lambda passed to AddGridItem is its own fragment, so its fields restart at
        /// 0. xs 12 stacks every field on small screens, while md 6 or 4 puts two or three fields
        /// per row on wider ones.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder fields)
        {
            AddMessages(fields, 0);

            // Read-only, so the item type loaded from the service is displayed but cannot be
            // changed on this page.
            AddGridItem(fields, 10, 12, 6, item => AddTextField(item, 0, SelectedItemType, value => SelectedItemType = value,
                ("ReadOnly", true), ("Required", true), ("Label", "Description"), ("RequiredError", "You must select a item type"), ("Variant", Variant.Text)));

            AddGridItem(fields, 20, 12, 6, item => AddEnumSelect(item, 0, SelectedGemCategory, value => SelectedGemCategory = value,
                ("Required", true), ("RequiredError", "You must select a gem category"), ("Label", "Gem Category"), ("Disabled", DisableGemCategorySelection), ("Placeholder", "Please select a gem category")));

            AddGridItem(fields, 30, 12, 6, item =>
            {
                item.OpenElement(0, "div");
                item.AddAttribute(1, "class", "d-flex");
                // The field starts at 2 because the div and its class attribute take 0 and 1. It
                // is read-only and disabled, so the ID used on save stays the one from the route.
                AddTextField(item, 2, ItemID, value => ItemID = value,
                    ("ReadOnly", true), ("Disabled", true), ("Required", true), ("Style", NumberStyle), ("Label", "ID"), ("Variant", Variant.Text));
                item.CloseElement();
            });

            AddGridItem(fields, 40, 12, 6, item => AddTextField(item, 0, Description, value => Description = value,
                ("Required", true), ("Label", "Description"), ("RequiredError", "Please enter a description"), ("Variant", Variant.Text)));

            AddGridItem(fields, 50, 12, 4, item => AddTextField(item, 0, ItemColor, value => ItemColor = value,
                ("Required", true), ("Label", "Color"), ("RequiredError", "Please enter the color"), ("Variant", Variant.Text)));

            AddGridItem(fields, 60, 12, 4, item => AddEnumSelect(item, 0, SelectedShape, value => SelectedShape = value,
                ("Required", true), ("RequiredError", "You must select a cut shape "), ("Label", "Cut"), ("Placeholder", "Please select a item Cut")));

            AddGridItem(fields, 70, 12, 4, item => AddEnumSelect(item, 0, SelectedCurrentState, value => SelectedCurrentState = value,
                ("Required", true), ("RequiredError", "You must select a current state"), ("Label", "Current State"), ("Placeholder", "Please select a item state")));

            AddGridItem(fields, 80, 12, 4, item => AddEnumSelect(item, 0, SelectedIntensity, value => SelectedIntensity = value,
                ("Label", "Item Intensity"), ("Required", true), ("RequiredError", "You must select a intensity"), ("Placeholder", "Please select a item shape")));

            AddGridItem(fields, 90, 12, 4, item => AddEnumSelect(item, 0, SelectedClarity, value => SelectedClarity = value,
                ("Label", "Item Clarity"), ("Required", true), ("RequiredError", "You must select a clarity"), ("Placeholder", "Please select a item shape")));

            AddGridItem(fields, 100, 12, 4, item => AddEnumSelect(item, 0, SelectedTreatment, value => SelectedTreatment = value,
                ("Label", "Current Treatment"), ("Required", true), ("RequiredError", "You must select a treatment"), ("Placeholder", "Please select a item state")));

            // Numeric fields bind a double through MudTextField<double>, and N2 shows the value
            // with two decimals, so 2.5 appears as 2.50.
            AddGridItem(fields, 110, 12, 4, item => AddTextField(item, 0, ItemLength, value => ItemLength = value,
                ("RequiredError", "Please enter the length in mm"), ("Required", true), ("Style", NumberStyle), ("Format", "N2"), ("Label", "Length"),
                ("Variant", Variant.Text), ("Adornment", Adornment.End), ("AdornmentText", "mm"), ("InputType", InputType.Text)));

            AddGridItem(fields, 120, 12, 4, item => AddTextField(item, 0, ItemWidth, value => ItemWidth = value,
                ("RequiredError", "Please enter the width in mm"), ("Required", true), ("Style", NumberStyle), ("Format", "N2"), ("Label", "Width"),
                ("Variant", Variant.Text), ("Adornment", Adornment.End), ("AdornmentText", "mm"), ("InputType", InputType.Text)));

            AddGridItem(fields, 130, 12, 4, item => AddTextField(item, 0, ItemHeight, value => ItemHeight = value,
                ("RequiredError", "Please enter the height in mm"), ("Required", true), ("Style", NumberStyle), ("Format", "N2"), ("Label", "Height"),
                ("Variant", Variant.Text), ("Adornment", Adornment.End), ("AdornmentText", "mm"), ("InputType", InputType.Text)));

            AddGridItem(fields, 140, 12, 6, item => AddTextField(item, 0, CounrtyOfOrigin, value => CounrtyOfOrigin = value,
                ("Required", true), ("Label", "Country of Origin"), ("Variant", Variant.Text)));

            AddGridItem(fields, 150, 12, 6, item => AddTextField(item, 0, LocationOfOrigin, value => LocationOfOrigin = value,
                ("Label", "Location of Origin"), ("Variant", Variant.Text)));

            AddGridItem(fields, 160, 12, 6, item => AddTextField(item, 0, OriginalWeightInCarat, value => OriginalWeightInCarat = value,
                ("RequiredError", "Please enter the original weight in carat"), ("Required", true), ("Style", NumberStyle), ("InputType", InputType.Number),
                ("Label", "Original Weight (If Know - In Carat)"), ("Variant", Variant.Text), ("Adornment", Adornment.End), ("AdornmentText", "Ct")));

            AddGridItem(fields, 170, 12, 6, item => AddTextField(item, 0, CurrentWeightInCarat, value => CurrentWeightInCarat = value,
                ("RequiredError", "Please enter the weight in carat"), ("Required", true), ("Style", NumberStyle), ("InputType", InputType.Number),
                ("Label", "Current Weight (In Carat)"), ("Variant", Variant.Text), ("Adornment", Adornment.End), ("AdornmentText", "Ct")));

            // Bound as a string, so whatever is typed is kept as text until OnEditItem copies it.
            AddGridItem(fields, 180, 12, 6, item => AddTextField(item, 0, Cost, value => Cost = value,
                ("RequiredError", "Please enter the cost in LKR"), ("Required", true), ("Style", NumberStyle), ("Format", "N2"), ("Label", "Cost"),
                ("Variant", Variant.Text), ("Adornment", Adornment.Start), ("AdornmentText", "LKR"), ("InputType", InputType.Text)));

            AddGridItem(fields, 190, 12, 6, item => AddTextField(item, 0, Price, value => Price = value,
                ("RequiredError", "Please enter the price in LKR"), ("Required", true), ("Style", NumberStyle), ("Format", "N2"), ("Label", "Price"),
                ("Variant", Variant.Text), ("Adornment", Adornment.Start), ("AdornmentText", "LKR"), ("InputType", InputType.Text)));

            AddGridItem(fields, 200, 12, 12, item => AddCheckBox(item, 0, HidePriceWhenDisplay, value => HidePriceWhenDisplay = value, "Hide Price When Display"));

            AddGridItem(fields, 210, 12, 12, item => AddCheckBox(item, 0, HasCertificate, value => HasCertificate = value, "Has a Certificate"));

            // Disabled follows !HasCertificate on each render, and the checkbox callback triggers
            // a re-render, so ticking the box enables this field at once. Text typed here is saved
            // only while HasCertificate is true.
            AddGridItem(fields, 220, 12, 12, item => AddTextField(item, 0, CertificateID, value => CertificateID = value,
                ("Disabled", !HasCertificate), ("Label", "Certificate ID"), ("Variant", Variant.Text)));

            AddGridItem(fields, 230, 12, 12, item => AddTextField(item, 0, Remarks, value => Remarks = value,
                ("Lines", 3), ("Label", "Remarks"), ("Variant", Variant.Text)));

            // Messages appear again just above the buttons. The 240 block keeps their sequence
            // numbers apart from the fields before and the buttons after.
            AddMessages(fields, 240);

            AddGridItem(fields, 250, 12, 6, item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "FullWidth", true);
                // Runs validation and saving in OnEditItem; because the callback is tied to this
                // component, the page re-renders when the task finishes.
                item.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditItem));
                item.AddAttribute(3, "Variant", Variant.Filled);
                item.AddAttribute(4, "DropShadow", false);
                item.AddAttribute(5, "Color", MudBlazor.Color.Success);
                item.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Edit Item")));
                item.CloseComponent();
            });

            AddGridItem(fields, 260, 12, 6, item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "FullWidth", true);
                item.AddAttribute(2, "Variant", Variant.Filled);
                item.AddAttribute(3, "DropShadow", false);
                item.AddAttribute(4, "Color", MudBlazor.Color.Error);
                item.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Clear")));
                item.CloseComponent();
            });
        }

        /// <summary>
        /// Adds an alert for each non-empty message: error at sequence and warning at sequence+5.
        /// Each grid item takes four numbers, so the two blocks never overlap; at the top position
        /// they use 0–3 and 5–8.
        /// </summary>
        private void AddMessages(RenderTreeBuilder builder, int sequence)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                AddAlert(builder, sequence, Severity.Error, ErrorMessage);
            }
            if (!string.IsNullOrEmpty(WarningMessage))
            {
                AddAlert(builder, sequence + 5, Severity.Warning, WarningMessage);
            }
        }

        /// <summary>
        /// Wraps one full-width MudAlert in a grid item, with the captured message rendered as its
        /// text.
        /// </summary>
        private void AddAlert(RenderTreeBuilder builder, int sequence, Severity severity, string message)
        {
            AddGridItem(builder, sequence, 12, null, item =>
            {
                item.OpenComponent<MudAlert>(0);
                item.AddAttribute(1, "Severity", severity);
                item.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, message)));
                item.CloseComponent();
            });
        }

        /// <summary>
        /// Opens one MudItem with the content as its child. It always uses sequence, +1 and +3, and
        /// uses +2 only when md is set, so callers must leave at least four numbers per call.
        /// Leaving +2 unused when md is null keeps the other numbers fixed.
        /// </summary>
        private void AddGridItem(RenderTreeBuilder builder, int sequence, int xs, int? md, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", xs);
            if (md.HasValue)
            {
                builder.AddAttribute(sequence + 2, "md", md.Value);
            }
            builder.AddAttribute(sequence + 3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a MudTextField of the value's type and passes the named parameters in the order
        /// given, from sequence+1 onward, with Value and ValueChanged after them. With three
        /// parameters and sequence 0, the parameters take 1–3, Value takes 4 and ValueChanged takes
        /// 5. ValueChanged calls setValue through an EventCallback bound to this component, so each
        /// edit updates the property and re-renders the page.
        /// </summary>
        private void AddTextField<T>(RenderTreeBuilder builder, int sequence, T value, Action<T> setValue, params (string Name, object Value)[] parameters)
        {
            builder.OpenComponent<MudTextField<T>>(sequence);
            for (var i = 0; i < parameters.Length; i++)
            {
                builder.AddAttribute(sequence + 1 + i, parameters[i].Name, parameters[i].Value);
            }
            builder.AddAttribute(sequence + parameters.Length + 1, "Value", value);
            builder.AddAttribute(sequence + parameters.Length + 2, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses the same numbering as AddTextField, with the option list as ChildContent one number
        /// after ValueChanged. Options come from Enum.GetValues, so every member of TEnum is
        /// listed, sorted by underlying value and shown by its text form.
        /// </summary>
        private void AddEnumSelect<TEnum>(RenderTreeBuilder builder, int sequence, TEnum value, Action<TEnum> setValue, params (string Name, object Value)[] parameters) where TEnum : struct, Enum
        {
            builder.OpenComponent<MudSelect<TEnum>>(sequence);
            for (var i = 0; i < parameters.Length; i++)
            {
                builder.AddAttribute(sequence + 1 + i, parameters[i].Name, parameters[i].Value);
            }
            builder.AddAttribute(sequence + parameters.Length + 1, "Value", value);
            builder.AddAttribute(sequence + parameters.Length + 2, "ValueChanged", EventCallback.Factory.Create<TEnum>(this, setValue));
            builder.AddAttribute(sequence + parameters.Length + 3, "ChildContent", (RenderFragment)(options =>
            {
                foreach (TEnum option in Enum.GetValues(typeof(TEnum)))
                {
                    // Every option reuses 0–2 because the loop body is one source position; the
                    // diff matches options by their order.
                    options.OpenComponent<MudSelectItem<TEnum>>(0);
                    options.AddAttribute(1, "Value", option);
                    options.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, option)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a MudCheckBox&lt;bool&gt; with the label text as child content and changes routed
        /// to setValue, using sequence to sequence+3.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setValue, string text)
        {
            builder.OpenComponent<MudCheckBox<bool>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.AddAttribute(sequence + 2, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
            builder.CloseComponent();
        }
    }
}
