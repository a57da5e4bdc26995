/*
 * A Blazor dialog, built in code from MudBlazor components rather than Razor markup, that lets the
 * signed-in user change their own password. On initialization it checks authentication and that
 * the username in browser local storage equals the Username parameter, then loads the stored
 * encoded password through IUserService; otherwise it sends the user to the login page. While that
 * load runs, IsLoading makes BuildRenderTree show skeleton placeholders. The Change Password
 * button runs ChangePassword, which encodes the typed passwords with Username, checks them against
 * the loaded value, against each other and against ValidateAgainstPolicy, then sends the request
 * and closes the dialog with the service's boolean result.
 */
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Security.Claims;
using QuateTor.Security.Crypto;
using System.Text.RegularExpressions;

namespace QualaTro.GEMInventory.WASB.Pages
{
    public class ChangePasswordDialog : ComponentBase
    {       
        /// <summary>
        /// Inline SVG path markup handed to the title's MudIcon as its Icon value.
        /// </summary>
        private const string PasswordIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M2,17h20v2H2V17z M3.15,12.95L4,11.47l0.85,1.48l1.3-0.75L5.3,10.72H7v-1.5H5.3l0.85-1.47L4.85,7L4,8.47L3.15,7l-1.3,0.75 L2.7,9.22H1v1.5h1.7L1.85,12.2L3.15,12.95z M9.85,12.2l1.3,0.75L12,11.47l0.85,1.48l1.3-0.75l-0.85-1.48H15v-1.5h-1.7l0.85-1.47 L12.85,7L12,8.47L11.15,7l-1.3,0.75l0.85,1.47H9v1.5h1.7L9.85,12.2z M23,9.22h-1.7l0.85-1.47L20.85,7L20,8.47L19.15,7l-1.3,0.75 l0.85,1.47H17v1.5h1.7l-0.85,1.48l1.3,0.75L20,11.47l0.85,1.48l1.3-0.75l-0.85-1.48H23V9.22z\"/></g></g>";

        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; Cancel, the failed load in
        /// OnInitializedAsync and a finished ChangePassword all close the dialog through it, so
        /// each result reaches whoever opened the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
        /// <summary>
        /// Awaited once in OnInitializedAsync; if no AuthenticationState is cascaded this is null,
        /// awaiting it throws, and the catch block redirects to the error route.
        /// </summary>
        [CascadingParameter] public Task<AuthenticationState>? authenticationStateTask { get; set; }


        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Provides GetPasswordDetails for the initial load and ChangePassword for the update.
        /// </summary>
        [Inject] public IUserService UserService { get; set; }

        [Parameter] public string? Username { get; set; }
        [Parameter] public string? DisplayName { get; set; }
        /// <summary>
        /// Replaced in OnInitializedAsync by the value the service returns, so a value passed by
        /// the caller only remains if that load does not succeed; ChangePassword compares encoded
        /// input against it.
        /// </summary>
        [Parameter] public string CurrentEncryptedPassword { get; set; }

        /// <summary>
        /// Principal from the cascaded authentication state, read only in OnInitializedAsync.
        /// </summary>
        public ClaimsPrincipal user;
        /// <summary>
        /// These three are bound to the password fields through PasswordField and stay null until
        /// the user types.
        /// </summary>
        public string? CurrentPassword { get; set; }
        public string? NewPassword { get; set; }
        public string? ConfirmePassword { get; set; }      
        /// <summary>
        /// Set true before the password details load and set false only when the service returns a
        /// non-null response; while true, both the form and the action buttons render as skeletons.
        /// </summary>
        public bool IsLoading { get; set; }
        /// <summary>
        /// The warning is used only for empty fields; the error covers every other failed check in
        /// ChangePassword.
        /// </summary>
        public bool ShowWarningMessage { get; set; }
        public string? WarningMessage { get; set; }
        public bool ShowErrorMessage { get; set; }
        public string? ErrorMessage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                user = (await authenticationStateTask).User;

                if (user.Identity.IsAuthenticated)
                {
                    IsLoading = true;

                    // The stored username must equal the Username parameter exactly (ordinal
                    // comparison, two nulls count as equal), so the dialog only proceeds for the
                    // account saved in this browser.
                    var username = await LocalStorage.GetItemAsync<string>("username");

                    if (string.Equals(username, Username))
                    {
                        var response = await UserService.GetPasswordDetails(new UsernameRequest() { Username = Username });                      

                        if (response != null)
                        {
                            CurrentEncryptedPassword = response.CurrentPassword;
                            IsLoading = false;
                        }
                        else
                        {
                            // The dialog closes with an Ok result carrying false, not a cancel, so
                            // the caller sees a failed change; IsLoading stays true.
                            MudDialog.Close(DialogResult.Ok(false));
                        }
                    }
                    else
                    {
                        NavigationManager.NavigateTo("login");
                    }
                }
                else
                {
                    NavigationManager.NavigateTo("login");
                }
            }
            catch(Exception Ex)
            {
                // Any exception, including one from the service call, becomes a navigation to the
                // error route with the exception message as the path segment.
                NavigationManager.NavigateTo($"error/{Ex.Message}");
            }
        }

        /// <summary>
        /// Closes the dialog as canceled, which the caller can tell apart from Ok(false) and
        /// Ok(true).
        /// </summary>
        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Checks the rules in a fixed order and stops at the first failure, so Reason holds at
        /// most one bullet. Example: "Abcdefg1" passes length, digit and uppercase, then fails for
        /// lacking a special character; "Abcdefg1!" returns true with Reason empty.
        /// </summary>
        public bool ValidateAgainstPolicy(string Password, out string Reason)
        {
            // Initialize the out parameter
            Reason = "";
            bool flag = false;

            // Length is measured after trimming, so "  Ab1!   " counts as 4 and fails. A null
            // Password throws here.
            if (Password.Trim().Length >= 8)
            {
                flag = true;
            }
            else
            {
                Reason += "• Minimum length of password should be 8" + Environment.NewLine;

                return false;
            }

            if (Regex.IsMatch(Password, @"[0-9]"))
            {
                flag = true;
            }
            else
            {
                Reason += "• Numeric character(0-9) required" + Environment.NewLine;

                return false;
            }

            // The class [A-Z] matches only ASCII capitals, so an accented capital alone does not
            // satisfy this rule.
            if (Regex.IsMatch(Password, @"[A-Z]"))
            {
                flag = true;
            }
            else
            {
                Reason += "• Uppercase characters(A-Z) required" + Environment.NewLine;

                return false;
            }

            // Only these eight symbols count; other punctuation such as '-' or '?' does not.
            if (Regex.IsMatch(Password, @"[~!@#$%^&*]"))
            {
                flag = true;
            }
            else
            {
                // Unlike the other bullets, this one has no trailing newline.
                Reason += "• One or more following special characters(~ ! @ # $ % ^ & *) required";

                return false;
            }
            
            // Reaching this line means every check passed, so flag is true.
            return flag;
        }

        /// <summary>
        /// Runs the checks in order (all fields filled, current password matches, confirmation
        /// matches, new differs from current, policy) and shows a message for the first one that
        /// fails; only when all pass does it call the service.
        /// </summary>
        async Task ChangePassword()
        {
            // Clearing both flags first means only the outcome of this click is shown.
            ShowWarningMessage = false;
            ShowErrorMessage = false;
            bool response = false;

            if (!string.IsNullOrWhiteSpace(CurrentPassword) && !string.IsNullOrWhiteSpace(NewPassword) && !string.IsNullOrWhiteSpace(ConfirmePassword))
            {
                // Username is passed along with the password, so the same password gives a
                // different encoded value for a different user; the check below matches only if
                // the result equals what GetPasswordDetails returned.
                var EncryptedCurrentPassword = EncryptionProvider.SHA256Encrypt(CurrentPassword, Username);

                if (string.Equals(CurrentEncryptedPassword, EncryptedCurrentPassword))
                {
                    if (string.Equals(NewPassword, ConfirmePassword))
                    {
                        var EncryptedNewPassword = EncryptionProvider.SHA256Encrypt(NewPassword, Username);

                        // Reuse is detected by comparing encoded values, so it only catches a new
                        // password equal to the current one.
                        if (!string.Equals(CurrentEncryptedPassword, EncryptedNewPassword))
                        {
                            string Reason = string.Empty;
                            bool isPolicyFollowed = ValidateAgainstPolicy(NewPassword, out Reason);

                            if (isPolicyFollowed)
                            {
                                // Only encoded passwords are sent, and UserEmail is filled from
                                // Username.
                                var passwordRequest = new ChangePasswordRequest()
                                {
                                    CurrentPassword = EncryptedCurrentPassword,
                                    NewPassword = EncryptedNewPassword,
                                    UserEmail = Username
                                };

                                // Service exceptions are turned into false, so the dialog still
                                // closes with Ok(false) instead of staying open.
                                try
                                {
                                    response = await UserService.ChangePassword(passwordRequest);
                                }
                                catch (Exception)
                                {
                                    response = false;
                                }

                                // Closes after any service attempt; the caller reads the boolean
                                // to report success or failure.
                                MudDialog.Close(DialogResult.Ok(response));
                            }
                            else
                            {
                                ShowErrorMessage = true;
                                // Reason carries the single bullet from ValidateAgainstPolicy,
                                // placed on its own line under the heading.
                                ErrorMessage = $"New password is not following the password policy" + Environment.NewLine + $"{Reason}" + ".";
                            }
                        }
                        else
                        {
                            ShowErrorMessage = true;
                            ErrorMessage = $"You cannot use previous password as the new password.";
                        }
                    }
                    else
                    {
                        ShowErrorMessage = true;
                        ErrorMessage = $"New Password and Confirm Password is not matched.";
                    }
                }
                else
                {
                    ShowErrorMessage = true;
                    ErrorMessage = $"Current password is wrong.";
                }
            }
            else
            {
                ShowWarningMessage = true;
                WarningMessage = $"Please fill all details";
            }
        }

        /// <summary>
        /// Builds the MudDialog by hand from three fragments: TitleContent, DialogContent and
        /// DialogActions. Sequence numbers must stay constant for each call site so the renderer's
        /// diff can match frames between renders; each nested lambda is a separate fragment with
        /// its own numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(2);
                title.AddAttribute(3, "Typo", Typo.h6);
                title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(5);
                    text.AddAttribute(6, "Icon", PasswordIcon);
                    text.AddAttribute(7, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                    text.AddContent(8, "Change Password for ");
                    text.AddContent(9, DisplayName);
                }));
                title.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudForm>(11);
                content.AddAttribute(12, "ChildContent", (RenderFragment)(form =>
                {
                    form.OpenComponent<MudGrid>(13);
                    form.AddAttribute(14, "ChildContent", (RenderFragment)(grid =>
                    {
                        // Fields and alerts appear only after loading; until then three skeleton
                        // rows hold their place.
                        if (!IsLoading)
                        {
                            AddItem(grid, 12, PasswordField("Current Password", CurrentPassword, value => CurrentPassword = value));
                            AddItem(grid, 12, PasswordField("New Password", NewPassword, value => NewPassword = value));
                            AddItem(grid, 12, PasswordField("Confirme New Password", ConfirmePassword, value => ConfirmePassword = value));
                            // Both alerts can be built in one fragment, but ChangePassword sets at
                            // most one flag per click.
                            AddItem(grid, 12, messages =>
                            {
                                if (ShowWarningMessage)
                                {
                                    messages.OpenComponent<MudAlert>(0);
                                    messages.AddAttribute(1, "Severity", Severity.Warning);
                                    messages.AddAttribute(2, "Dense", true);
                                    messages.AddAttribute(3, "Class", "my-2");
                                    messages.AddAttribute(4, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, WarningMessage)));
                                    messages.CloseComponent();
                                }
                                if (ShowErrorMessage)
                                {
                                    messages.OpenComponent<MudAlert>(5);
                                    messages.AddAttribute(6, "Severity", Severity.Error);
                                    messages.AddAttribute(7, "Dense", true);
                                    messages.AddAttribute(8, "Class", "my-2");
                                    messages.AddAttribute(9, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, ErrorMessage)));
                                    messages.CloseComponent();
                                }
                            });
                        }
                        else
                        {
                            AddItem(grid, 12, Skeleton(null));
                            AddItem(grid, 12, Skeleton(null));
                            AddItem(grid, 12, Skeleton(null));
                        }
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(86, "DialogActions", (RenderFragment)(actions =>
            {
                if (!IsLoading)
                {
                    actions.OpenComponent<MudButton>(87);
                    actions.AddAttribute(88, "Variant", Variant.Filled);
                    actions.AddAttribute(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    actions.AddAttribute(90, "ChildContent", (RenderFragment)(button => button.AddContent(91, "Cancel")));
                    actions.CloseComponent();

                    actions.OpenComponent<MudButton>(93);
                    actions.AddAttribute(94, "Variant", Variant.Filled);
                    actions.AddAttribute(95, "Color", Color.Primary);
                    // Created with this as receiver, so the component re-renders once
                    // ChangePassword's task completes and the new alert flags show.
                    actions.AddAttribute(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePassword));
                    actions.AddAttribute(97, "ChildContent", (RenderFragment)(button => button.AddContent(98, "Change Password")));
                    actions.CloseComponent();
                }
                else
                {
                    // Two 100px skeletons stand in for the Cancel and Change Password buttons.
                    AddItem(actions, 6, skeletons =>
                    {
                        skeletons.AddContent(0, Skeleton("100px"));
                        skeletons.AddContent(1, Skeleton("100px"));
                    });
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a MudItem whose xs sets its column span; 12 fills a full row of
        /// MudGrid's 12-column layout.
        /// </summary>
        private static void AddItem(RenderTreeBuilder builder, int xs, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", xs);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a masked, required text field with manual two-way binding: Value shows the
        /// current property, and ValueChanged writes the typed text back through setValue and,
        /// being created with this, triggers a re-render.
        /// </summary>
        private RenderFragment PasswordField(string label, string? value, Action<string> setValue) => field =>
        {
            field.OpenComponent<MudTextField<string>>(0);
            field.AddAttribute(1, "InputType", InputType.Password);
            field.AddAttribute(2, "Margin", Margin.Dense);
            field.AddAttribute(3, "Variant", Variant.Text);
            field.AddAttribute(4, "Label", label);
            field.AddAttribute(5, "Required", true);
            field.AddAttribute(6, "Value", value);
            field.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            field.CloseComponent();
        };

        /// <summary>
        /// A rectangle placeholder 50px tall; with a null width no Width attribute is added, so
        /// MudSkeleton uses its own default.
        /// </summary>
        private static RenderFragment Skeleton(string? width) => skeleton =>
        {
            skeleton.OpenComponent<MudSkeleton>(0);
            skeleton.AddAttribute(1, "SkeletonType", SkeletonType.Rectangle);
            skeleton.AddAttribute(2, "Height", "50px");
            if (width != null)
            {
                skeleton.AddAttribute(3, "Width", width);
            }
            skeleton.CloseComponent();
        };
    }
}
