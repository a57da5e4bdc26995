/*
 * Derives the Blazor authentication state from values kept in browser local storage, and keeps
 * those values in step with login and logout. GetAuthenticationStateAsync reads the stored token,
 * expiry, username and last-check time. It asks IAuthService to validate the token only when the
 * last successful check is older than a configured number of minutes. MarkUserAsAuthenticated
 * writes those storage keys and MarkUserAsLoggedOut removes them. Both push the new principal
 * through NotifyAuthenticationStateChanged, so components update without re-reading storage.
 */
using System;
using System.Security.Authentication;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using QualaTro.GEMInventory.WASB.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Blazored.LocalStorage;
using QualaTro.GEMInventory.Model;

namespace QualaTro.GEMInventory.WASB.Providers
{
    public class CustomAuthenticationStateProvider : AuthenticationStateProvider
    {
        public IAuthService _authService;
        /// <summary>
        /// Minutes a successful server validation stays trusted before GetAuthenticationStateAsync
        /// asks the auth service again.
        /// </summary>
        public int ValidateUserTokenDurationFromMins { get; set; }
        public ILocalStorageService _localStorage;

        public CustomAuthenticationStateProvider(ILocalStorageService localStorage,
            IConfiguration configuration, IAuthService authService)
        {
            _localStorage = localStorage;
            this._authService = authService;
            // GetValue<int> yields 0 when the key is absent; in that case any elapsed time since
            // lastCheck triggers a server validation.
            ValidateUserTokenDurationFromMins = configuration.GetValue<int>("ValidateUserTokenDurationFromMins");
        }

        /// <summary>
        /// An identity built without an authentication type has IsAuthenticated false, so each
        /// new() branch below yields an anonymous user. The claim-bearing branches pass a type and
        /// count as signed in.
        /// </summary>
        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var token = await _localStorage.GetItemAsync<string>("accessToken");
            ClaimsIdentity identity;
            if (token != null && !string.IsNullOrEmpty(token) && !string.IsNullOrWhiteSpace(token))
            {
                var ExpiredOn = await _localStorage.GetItemAsync<DateTime>("expiredOn");
                var username = await _localStorage.GetItemAsync<string>("username");
                // The token is usable only while now is at or before expiredOn. If expiredOn is
                // 09:00 and now is 09:05, the difference is +5 minutes and the user is treated as
                // anonymous.
                if (DateTime.Now.Subtract(ExpiredOn).TotalMinutes <= 0)
                {
                    if (token is not null && token != string.Empty)
                    {
                        var lastCheck = await _localStorage.GetItemAsync<DateTime>("lastCheck");
                        // Throttles server round trips: with the setting at 10 and lastCheck 12
                        // minutes ago, 12 > 10, so the token is revalidated. At 8 minutes the
                        // stored values are trusted as they are.
                        if (DateTime.Now.Subtract(lastCheck).TotalMinutes > this.ValidateUserTokenDurationFromMins)
                        {
                            if (await _authService.ValidateToken(username, token))
                            {
                                // Only a successful validation refreshes lastCheck, so after a
                                // failure the next call contacts the service again.
                                await _localStorage.SetItemAsync<DateTime>("lastCheck", DateTime.Now);
                                identity = new ClaimsIdentity(new[]
                                {
                                    new Claim(ClaimTypes.Sid, token),
                                    new Claim(ClaimTypes.Name, username)
                                }, "stoneledger");
                            }
                            else
                            {
                                identity = new();
                            }
                        }
                        else
                        {
                            identity = new ClaimsIdentity(new[]
                            {
                                        new Claim(ClaimTypes.Sid, token),
                                        new Claim(ClaimTypes.Name, username)
                                    }, "stoneledger");
                        }
                    }
                    else
                    {
                        identity = new();
                    }
                }
                else
                {
                    identity = new();
                }
            }
            else
            {
                identity = new();
            }

            return await Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
        }

        /// <summary>
        /// Storage is written only when an expiry is given. Without one, the authenticated
        /// principal is still broadcast, but a later GetAuthenticationStateAsync rebuilds state
        /// from whatever storage already held.
        /// </summary>
        public async Task MarkUserAsAuthenticated(string token, DateTime? dateTime, string username)
        {
            if (dateTime.HasValue)
            {
                await _localStorage.SetItemAsync("accessToken", token);
                await _localStorage.SetItemAsync("expiredOn", dateTime);
                await _localStorage.SetItemAsync("username", username);
                await _localStorage.SetItemAsync("lastCheck", DateTime.Now);
            }
            var authenticatedUser = new ClaimsPrincipal(new ClaimsIdentity(new[]
            {
                        new Claim(ClaimTypes.Sid, token),
                        new Claim(ClaimTypes.Name, username)
                    }, "stonevault"));
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(authenticatedUser)));
        }

        public async Task MarkUserAsLoggedOut()
        {
            await _localStorage.RemoveItemAsync("accessToken");
            await _localStorage.RemoveItemAsync("expiredOn");
            await _localStorage.RemoveItemAsync("username");
            // lastCheck is left in place; the next MarkUserAsAuthenticated call with an expiry
            // overwrites it.
            await _localStorage.RemoveItemAsync("role");
            await _localStorage.RemoveItemAsync("displayName");
            ClaimsPrincipal anonymousUser = new ClaimsPrincipal(new ClaimsIdentity());
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(anonymousUser)));
        }
    }
}
