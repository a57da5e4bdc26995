/*
 * A registration page that collects account details in a MudBlazor form, checks them step by step
 * and submits a new local user through the injected user service. BuildRenderTree lays out the
 * grid, paper and form, and BuildRegisterForm adds the fields, alerts and Register button.
 * AddTextField binds each field's value to a page property. Clicking the button runs Register,
 * which reads those properties, sets the warning or error flag and text that the next render
 * shows, and toggles IsProcessing to drive the busy overlay. On success it navigates to the
 * registration-success route with the display name.
 */
using QuateTor.Security.Crypto;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using QualaTro.GEMInventory.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Layout(typeof(AuthLayout))]
    [Route("/register-user")]
    public class RegisterUser: ComponentBase
    {
        /// <summary>
        /// Inclusive length bounds for the trimmed password, read by ValidateAgainstPolicy; for
        /// example, trimmed lengths of 8 and 15 pass, while 7 and 16 fail.
        /// </summary>
        private int Max = 15;
        private int Min = 8;
        /// <summary>
        /// Switches for the character-class checks in ValidateAgainstPolicy. All three are set to
        /// true here, so a digit, an uppercase letter and one of the listed special characters are
        /// each required.
        /// </summary>
        private bool IsNumericContains = true;
        private bool IsUppercaseContains = true;
        private bool IsSPCharContains = true;

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [CascadingParameter]
        public Task<AuthenticationState> AuthenticationStateTask { get; set; }

        [Inject]
        public IUserService UserService { get; set; }

        public ClaimsPrincipal user; 

        /// <summary>
        /// Two-way bound to the form fields through AddTextField, so the values the user enters are
        /// stored here before Register reads them.
        /// </summary>
        public string UserEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; } 
        public string MobileNumber { get; set; }
        public string BillingAddress { get; set; }
        public string PIN { get; set; }
        public string ConfirmPIN { get; set; }
        /// <summary>
        /// Register clears both flags before its checks and then sets at most one of them with its
        /// text. BuildRegisterForm shows a MudAlert for each flag that is true.
        /// </summary>
        public bool ShowWarningMessage { get; set; }
        public string WarningMessage { get; set; }
        public bool ShowErrorMessage { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Bound to the overlay's Visible parameter, so a spinner covers the form while Register
        /// awaits the service calls.
        /// </summary>
        public bool IsProcessing { get; set; }

        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first failed check: email present, email not
        /// already known, password and confirmation present and equal, password policy, PIN equal
        /// to its confirmation and four characters long, mobile number not in use, then
        /// registration. A missing required value throws EmptyOrNullStringFoundException, which the
        /// catch turns into the warning; every other failed check sets the error text directly.
        /// Because this runs as an EventCallback, the page re-renders when the first await yields,
        /// which shows the overlay, and again when the method returns.
        /// </summary>
        private async Task Register()
        {
            // Set before the try and cleared after both catch blocks, so the overlay is hidden
            // again whether the checks pass, fail or throw.
            IsProcessing = true; 
            try
            {
                // Clearing both flags first drops any alert left from an earlier click, so only
                // the outcome of this attempt is shown.
                ShowErrorMessage = false;
                ShowWarningMessage = false;

                // An empty or whitespace-only email skips every service call and reaches the else
                // branch, which throws to produce the "fill all required" warning.
                if (!string.IsNullOrEmpty(UserEmail) && !string.IsNullOrWhiteSpace(UserEmail))
                {
                    // The email lookup runs before any password check, so an already registered
                    // email is reported even when the password fields are blank.
                    UserStatus userStatus = await UserService.IsUserExists(UserEmail);
                    // Only Not_Found continues. Failure gives a generic error, and any other
                    // status is reported as an existing account.
                    if (userStatus == UserStatus.Not_Found)
                    {
                        if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                        {
                            if (!string.IsNullOrEmpty(ConfirmPassword) && !string.IsNullOrWhiteSpace(ConfirmPassword))
                            {
                                if (Password == ConfirmPassword)
                                {
                                    // Filled by ValidateAgainstPolicy. That method returns at its
                                    // first failing rule, so the list holds at most one reason.
                                    List<string> reason = new List<string>();
                                    var isPolicyFollowed = ValidateAgainstPolicy(Password, ref reason);
                                    if (isPolicyFollowed)
                                    {

                                        // When both PINs are null they compare equal here and then
                                        // reach the throw below, which gives the warning. One null
                                        // and one filled PIN takes the else branch with the
                                        // mismatch error.
                                        if (PIN == ConfirmPIN)
                                        {
                                            // A null PIN throws into the warning path. A non-null
                                            // PIN of any other length, such as "123", falls to the
                                            // else branch below and its error text.
                                            if ((PIN ?? throw new EmptyOrNullStringFoundException()).Length == 4)
                                            {
                                                // Checked only after the password and PIN pass, so a
                                                // mobile number already in use is the last thing
                                                // reported before a user is created.
                                                bool isMobileNumberExists = await this.UserService.IsMobileNumberExists(this.MobileNumber);
                                                if (isMobileNumberExists)
                                                {
                                                    this.ShowErrorMessage = true;
                                                    this.ErrorMessage = "Entered mobile number is registed with another user.";
                                                }
                                                else
                                                {
                                                    // Null names concatenate as empty strings, so
                                                    // FirstName "Ann" with no LastName gives "Ann " with
                                                    // a trailing space.
                                                    string displayName = this.FirstName + " " + this.LastName;
                                                    // The password and PIN go through
                                                    // EncryptionProvider.SHA256Encrypt with the email as
                                                    // the second argument, and its results are what the
                                                    // record stores. New users are created as Local and
                                                    // Active.
                                                    UserDetails userDetails = new UserDetails
                                                    {
                                                        Address = this.BillingAddress,
                                                        AuthenticationType = AuthenticationType.Local,
                                                        DisplayName = displayName,
                                                        Password = EncryptionProvider.SHA256Encrypt(this.Password, this.UserEmail),
                                                        PINBlock = EncryptionProvider.SHA256Encrypt(this.PIN, this.UserEmail),
                                                        UserEmail = this.UserEmail,
                                                        MobileNumber = this.MobileNumber,
                                                        Status = UserStatus.Active
                                                    };
                                                    bool isRegistered = await UserService.RegisterUser(userDetails);
                                                    if (isRegistered)
                                                    {
                                                        // EscapeDataString keeps the name inside one path
                                                        // segment; for example, "Ann Lee" becomes
                                                        // "registration-success/Ann%20Lee". The relative
                                                        // path is resolved against the app's base URI.
                                                        NavigationManager.NavigateTo("registration-success/" + Uri.EscapeDataString(displayName));

                                                    }
                                                    else 
                                                    {
                                                        this.ShowErrorMessage = true;
                                                        this.ErrorMessage = "Unable to register user. Please contact support";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                this.ShowErrorMessage = true;
                                                this.ErrorMessage = "PIN and Confirm PIN are not matched.";
                                            }
                                        }
                                        else
                                        {
                                            this.ShowErrorMessage = true;
                                            this.ErrorMessage = "PIN and Confirm PIN are not matched.";
                                        }

                                    }
                                    else
                                    {
                                        this.ShowErrorMessage = true;
                                        this.ErrorMessage = string.Join(Environment.NewLine, reason.ToArray());
                                    }
                                   
                                }
                                else
                                {
                                    this.ShowErrorMessage = true;
                                    this.ErrorMessage = "Password and Confirm Password are not matched.";
                                }
                            }
                            else
                            {
                                throw new EmptyOrNullStringFoundException();
                            }
                        }
                        else
                        {
                            throw new EmptyOrNullStringFoundException();
                        }
                    }
                    else if (userStatus == UserStatus.Failure)
                    {
                        this.ShowErrorMessage = true;
                        this.ErrorMessage = "Something went wrong.";
                    }
                    else
                    {
                        this.ShowErrorMessage = true;
                        this.ErrorMessage = "Entered email has registered account.";
                    }
                }
                else
                {
                    throw new EmptyOrNullStringFoundException();
                }
            }
            catch (EmptyOrNullStringFoundException)
            {
                this.ShowWarningMessage = true;
                this.WarningMessage = "Please fill all required detalis.";
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage = true;
                this.ErrorMessage = "Something went wrong. Details: " + ex.Message;
            }
            this.IsProcessing = false;
        }

        
        /// <summary>
        /// Checks maximum length, minimum length, digit, uppercase letter and special character in
        /// that order. It returns false at the first failing rule after adding that rule's message
        /// to reason. Length is measured on the trimmed password, while the character checks see
        /// the untrimmed string. Example: "Secret12" has length 8, a digit and an uppercase S but
        /// none of ~!@#$%^&amp;*, so it fails with the special-character reason; "Secret12!"
        /// returns true.
        /// </summary>
        private bool ValidateAgainstPolicy(string password, ref List<string> reason)
        {
            bool value = false;
            if (password.Trim().Length <= Max)
            {
                value = true;
            }
            else
            {
                reason.Add($"● Maximum length of password should be {Max}.");
                return false;
            }

            if (password.Trim().Length >= Min)
            {
                value = true;
            }
            else
            {
                reason.Add($"● Minimum length of password should be {Min}.");
                return false;
            }
            
            if (IsNumericContains)
            {
                if (Regex.IsMatch(password, @"[0-9]"))
                {
                    value = true;
                }
                else
                {
                    reason.Add("● Numeric character(0-9) required. ");
                    return false;
                }
            }

            if (IsUppercaseContains)
            {
                if (Regex.IsMatch(password, @"[A-Z]"))
                {
                    value = true;
                }
                else
                {
                    reason.Add("● Uppercase characters(A-Z) required.");
                    return false;
                }

            }
            
            if (IsSPCharContains)
            {
                // The character class matches any single listed symbol. Other punctuation, such as
                // '?' or '-', does not count as a special character.
                if (Regex.IsMatch(password, @"[~!@#$%^&*]"))
                {
                    value = true;
                }
                else
                {
                    reason.Add("● One or more following special characters(~ ! @ # $ % ^ & *) required.");
                    return false;
                }
            }

            return value;
        }

        /// <summary>
        /// Builds the page without Razor markup: a centered MudGrid with a full-width title item
        /// and a form item spanning 12, 6 or 4 columns at the xs, md and lg breakpoints, followed
        /// by the busy overlay. Sequence numbers are fixed literals so the renderer can match
        /// frames between renders. Each nested RenderFragment is rendered into the child
        /// component's own tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Justify", Justify.Center);
            builder.AddComponentParameter(2, "Class", "my-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(4);
                grid.AddComponentParameter(5, "xs", 12);
                grid.AddAttribute(6, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudText>(7);
                    item.AddComponentParameter(8, "Align", Align.Center);
                    item.AddComponentParameter(9, "Color", Color.Info);
                    item.AddComponentParameter(10, "Typo", Typo.subtitle1);
                    item.AddAttribute(11, "ChildContent", (RenderFragment)(title => title.AddContent(12, "REGISTER USER")));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(13);
                grid.AddComponentParameter(14, "xs", 12);
                grid.AddComponentParameter(15, "md", 6);
                grid.AddComponentParameter(16, "lg", 4);
                grid.AddAttribute(17, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(18);
                    item.AddComponentParameter(19, "Elevation", 1);
                    item.AddComponentParameter(20, "Outlined", true);
                    item.AddComponentParameter(21, "Square", false);
                    item.AddComponentParameter(22, "Class", "pa-4");
                    item.AddAttribute(23, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudForm>(24);
                        // The method group converts to a RenderFragment, so BuildRegisterForm runs
                        // each time MudForm renders its content and reads the current property
                        // values.
                        paper.AddAttribute(25, "ChildContent", (RenderFragment)BuildRegisterForm);
                        paper.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            // Visible follows IsProcessing, so the dark background and indeterminate spinner
            // appear only while Register is working.
            builder.OpenComponent<MudOverlay>(26);
            builder.AddComponentParameter(27, "Visible", IsProcessing);
            builder.AddComponentParameter(28, "DarkBackground", true);
            builder.AddComponentParameter(29, "Absolute", true);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(31);
                overlay.AddComponentParameter(32, "Color", Color.Secondary);
                overlay.AddComponentParameter(33, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders email, the name row, the password row, mobile number, address and the PIN row,
        /// then any alerts and the Register button. Each row is a MudStack with Row true, so its
        /// paired fields sit side by side. Address is the only field passed required false.
        /// </summary>
        private void BuildRegisterForm(RenderTreeBuilder form)
        {
            AddTextField(form, 0, "Email", UserEmail, value => UserEmail = value, helperText: "someone@example.com");

            form.OpenComponent<MudStack>(1);
            form.AddComponentParameter(2, "Row", true);
            form.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                AddTextField(stack, 4, "FirstName", FirstName, value => FirstName = value, inputType: InputType.Text);
                AddTextField(stack, 5, "LastName", LastName, value => LastName = value, inputType: InputType.Text);
            }));
            form.CloseComponent();

            form.OpenComponent<MudStack>(6);
            form.AddComponentParameter(7, "Row", true);
            form.AddAttribute(8, "ChildContent", (RenderFragment)(stack =>
            {
                AddTextField(stack, 9, "Password", Password, value => Password = value, inputType: InputType.Password);
                AddTextField(stack, 10, "Confirm Password", ConfirmPassword, value => ConfirmPassword = value, helperText: "Repeat the password", inputType: InputType.Password);
            }));
            form.CloseComponent();

            AddTextField(form, 11, "Mobile Number", MobileNumber, value => MobileNumber = value, cssClass: "mt-1");
            AddTextField(form, 12, "Address", BillingAddress, value => BillingAddress = value, required: false, lines: 2);

            form.OpenComponent<MudStack>(13);
            form.AddComponentParameter(14, "Row", true);
            form.AddAttribute(15, "ChildContent", (RenderFragment)(stack =>
            {
                // MaxLength 4 limits what the field accepts, but Register still checks the length
                // because the property can hold a shorter value or null.
                AddTextField(stack, 16, "PIN", PIN, value => PIN = value, helperText: "PIN uses to show item values", inputType: InputType.Password, maxLength: 4);
                AddTextField(stack, 17, "Confirm PIN", ConfirmPIN, value => ConfirmPIN = value, helperText: "Repeat the PIN", inputType: InputType.Password, maxLength: 4);
            }));
            form.CloseComponent();

            // Each alert appears only while its flag is true; Register sets a flag after a failed
            // check and clears both on the next click.
            if (ShowWarningMessage)
            {
                form.OpenComponent<MudAlert>(18);
                form.AddComponentParameter(19, "Severity", Severity.Warning);
                form.AddComponentParameter(20, "Dense", true);
                form.AddComponentParameter(21, "Class", "my-2");
                form.AddAttribute(22, "ChildContent", (RenderFragment)(alert => alert.AddContent(23, WarningMessage)));
                form.CloseComponent();
            }

            if (ShowErrorMessage)
            {
                form.OpenComponent<MudAlert>(24);
                form.AddComponentParameter(25, "Severity", Severity.Error);
                form.AddComponentParameter(26, "Dense", true);
                form.AddComponentParameter(27, "Class", "my-2");
                form.AddAttribute(28, "ChildContent", (RenderFragment)(alert => alert.AddContent(29, ErrorMessage)));
                form.CloseComponent();
            }

            form.OpenComponent<MudButton>(30);
            form.AddComponentParameter(31, "DropShadow", false);
            // Creating the callback with this as receiver makes the page re-render when Register
            // yields and when it completes, which is how the overlay and alerts appear.
            form.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Register));
            form.AddComponentParameter(33, "FullWidth", true);
            form.AddComponentParameter(34, "Variant", Variant.Filled);
            form.AddComponentParameter(35, "Class", "my-3");
            form.AddComponentParameter(36, "Color", Color.Primary);
            form.AddAttribute(37, "ChildContent", (RenderFragment)(button => button.AddContent(38, "Register")));
            form.CloseComponent();
        }

        /// <summary>
        /// Adds one MudTextField bound to a page property: Value supplies the current text and
        /// ValueChanged calls setValue, so edits are written back and this page re-renders.
        /// Optional parameters are added only when given, so otherwise the component's defaults
        /// apply; required defaults to true.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue,
            string cssClass = "mt-3", string helperText = null, InputType? inputType = null, bool required = true, int? lines = null, int? maxLength = null)
        {
            // The region gives this field its own sequence space, so the literals 0 to 9 inside do
            // not clash with the caller's numbers and the helper can be called many times on one
            // builder.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            // Each conditional parameter keeps a fixed sequence number whether or not it is
            // emitted, so diffing still lines up when an optional parameter is skipped.
            if (maxLength.HasValue)
            {
                builder.AddComponentParameter(1, "MaxLength", maxLength.Value);
            }
            if (helperText != null)
            {
                builder.AddComponentParameter(2, "HelperText", helperText);
            }
            builder.AddComponentParameter(3, "Label", label);
            if (lines.HasValue)
            {
                builder.AddComponentParameter(4, "Lines", lines.Value);
            }
            builder.AddComponentParameter(5, "Class", cssClass);
            if (inputType.HasValue)
            {
                builder.AddComponentParameter(6, "InputType", inputType.Value);
            }
            if (required)
            {
                builder.AddComponentParameter(7, "Required", true);
            }
            builder.AddComponentParameter(8, "Value", value);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
