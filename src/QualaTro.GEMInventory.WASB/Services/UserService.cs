/*
 * Client-side wrapper that turns user and connection operations into HTTP calls against an API
 * whose base address comes from configuration. Each method sends one request and maps the response
 * to a model, a bool or a UserStatus. Failure handling differs by method. The POST-based calls and
 * IsUserExists catch every exception and return false, null or UserStatus.InvalidUser, while
 * IsMobileNumberExists, GetUser and GetFriends rethrow so the caller sees the error. POST results
 * are parsed from the raw body with Newtonsoft.Json, so their HTTP status code is never inspected.
 */
using System;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using System.Net.Http;
using System.Net.Http.Json;
using QualaTro.GEMInventory.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class UserService : IUserService
    {
        public HttpClient _httpClient { get; }
        /// <summary>
        /// Mutates the injected HttpClient by setting its BaseAddress and adding a User-Agent
        /// header before storing it. new Uri throws if APIBaseURL is missing or not an absolute
        /// URI, so construction fails rather than the first request.
        /// </summary>
        public UserService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        #region [User]
        /// <summary>
        /// Returns true only when the body deserializes to true. A false body, a body that cannot
        /// be parsed as a boolean, or a network failure all yield false, so callers cannot tell a
        /// rejection from a failure.
        /// </summary>
        public async Task<bool> RegisterUser(UserDetails userDetails)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/registerUser", userDetails);
                string rawMessage = await response.Content.ReadAsStringAsync();
                var responseData = JsonConvert.DeserializeObject<bool>(rawMessage);
                if (responseData)
                {
                    return await Task.FromResult(responseData);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so server errors as well as network and
        /// parse failures are reported as UserStatus.InvalidUser instead of surfacing.
        /// </summary>
        public async Task<UserStatus> IsUserExists(string username)
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<UserStatus>($"user/isUserExists?email={Uri.EscapeDataString(username ?? string.Empty)}");
            }
            catch (Exception)
            {
                return UserStatus.InvalidUser;
            }
        }

        public async Task<bool> IsMobileNumberExists(string mobileNumber)
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<bool>($"user/isMobileNumberExists?mobileNumber={Uri.EscapeDataString(mobileNumber ?? string.Empty)}");
            }
            catch (Exception)
            {
                // Rethrows unchanged, so a non-success status or network error reaches the caller
                // instead of being turned into false.
                throw;
            }
        }

        /// <summary>
        /// Errors propagate here as in GetFriends below; a body of JSON null yields a null result.
        /// </summary>
        public async Task<UserDetails> GetUser(string username)
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<UserDetails>($"user/getUser?username={Uri.EscapeDataString(username ?? string.Empty)}");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<FriendList> GetFriends(string username)
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<FriendList>($"user/getFriends?username={Uri.EscapeDataString(username ?? string.Empty)}");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same body-driven contract as RegisterUser: true only when the body deserializes to true,
        /// false for anything else or any exception.
        /// </summary>
        public async Task<bool> EditUserDetails(UserDetailsUpdateRequest data)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/editUser", data);
                string rawMessage = await response.Content.ReadAsStringAsync();
                var responseData = JsonConvert.DeserializeObject<bool>(rawMessage);
                if (responseData)
                {
                    return await Task.FromResult(responseData);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> ChangePassword(ChangePasswordRequest data)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/changeUserPassword", data);
                string rawMessage = await response.Content.ReadAsStringAsync();
                var responseData = JsonConvert.DeserializeObject<bool>(rawMessage);
                if (responseData)
                {
                    return await Task.FromResult(responseData);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null both when the body deserializes to null and when the call or parse throws,
        /// so a null result does not say which happened.
        /// </summary>
        public async Task<ChangePasswordRespose?> GetPasswordDetails(UsernameRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/getUserPassword", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                var responseData = JsonConvert.DeserializeObject<ChangePasswordRespose>(rawMessage);
                if (responseData is not null)
                {
                    return await Task.FromResult(responseData);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// On failure this yields null rather than an empty list, so callers iterating the result
        /// need a null check.
        /// </summary>
        public async Task<List<SimpleUserSearchDetails>> SearchConnections(SearchRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/searchConnections", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                var responseData = JsonConvert.DeserializeObject<List<SimpleUserSearchDetails>>(rawMessage);
                if (responseData is not null)
                {
                    return await Task.FromResult(responseData);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the methods above, the parsed value is returned directly, but the outcome is the
        /// same: a false or unparsable body, or any exception, gives false. The three
        /// ChangeConnectionRequest methods below follow the same pattern against their own
        /// endpoints.
        /// </summary>
        public async Task<bool> AddConnection(AddConnecationRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/addConnection", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(rawMessage);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> DeleteConnection(ChangeConnectionRequest request)
        {
            try
            {
                // DeleteConnection posts to the removeConnection endpoint.
                var response = await _httpClient.PostAsJsonAsync("user/removeConnection", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(rawMessage);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> AcceptConnection(ChangeConnectionRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/acceptConnection", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(rawMessage);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> BlockConnection(ChangeConnectionRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("user/blockConnection", request);
                string rawMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<bool>(rawMessage);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
