// Stand-in for the GEMInventory web API, which is another program and not part of this repository.
// It answers the routes the app's services call, keeps its data in memory and does the real work for each call.
using Microsoft.Extensions.FileProviders;
using QualaTro.GEMInventory.Model;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(options => options.AddDefaultPolicy(policy =>
    policy.WithOrigins(builder.Configuration["AppOrigin"]).AllowAnyHeader().AllowAnyMethod()));
builder.Services.AddSingleton<Store>();

var app = builder.Build();
app.UseCors();

string uploads = Path.Combine(Path.GetTempPath(), "GEMInventory.Api", "videos");
Directory.CreateDirectory(uploads);
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(uploads), RequestPath = "/videos" });

app.MapGet("helloworld", () => Results.Json("Hello World, from the GEMInventory API"));

// auth
app.MapPost("auth/validateUser", (AuthRequest request, Store store) => store.Locked(() =>
{
    if (!store.Users.TryGetValue(request.UserEmail ?? string.Empty, out var user) || user.Password != request.Password)
    {
        return new AuthResponce();
    }
    var response = new AuthResponce { Token = Guid.NewGuid().ToString("N"), ExpiredOn = DateTime.Now.AddHours(8) };
    store.Tokens[response.Token] = (user.UserEmail, response.ExpiredOn.Value);
    return response;
}));
app.MapGet("auth/validateUserToken", (string userToken, string userEmail, Store store) => store.Locked(() =>
    store.Tokens.TryGetValue(userToken ?? string.Empty, out var issued)
    && string.Equals(issued.Email, userEmail, StringComparison.OrdinalIgnoreCase)
    && issued.ExpiredOn > DateTime.Now));

// home
app.MapGet("home/getOwnItemCount", (string owner, Store store) => store.Locked(() =>
{
    var types = store.ItemsOwnedBy(owner).Select(item => item.Type).ToList();
    return new OwnItemsCount
    {
        GemCount = types.Count(type => type == ItemType.Gem),
        DiamondCount = types.Count(type => type == ItemType.Diamond),
        JewelryCount = types.Count(type => type == ItemType.Jewelry)
    };
}));

// user
app.MapPost("user/registerUser", (UserDetails user, Store store) => store.Locked(() =>
{
    if (string.IsNullOrWhiteSpace(user.UserEmail) || store.Users.ContainsKey(user.UserEmail))
    {
        return false;
    }
    user.JoinedDate = DateTime.Now;
    Store.SetDisplayName(user, user.DisplayName);
    store.Users[user.UserEmail] = user;
    return true;
}));
app.MapGet("user/isUserExists", (string email, Store store) => store.Locked(() =>
    store.Users.TryGetValue(email ?? string.Empty, out var user) ? user.Status : UserStatus.Not_Found));
app.MapGet("user/isMobileNumberExists", (string mobileNumber, Store store) => store.Locked(() =>
    !string.IsNullOrWhiteSpace(mobileNumber) && store.Users.Values.Any(user => user.MobileNumber == mobileNumber)));
app.MapGet("user/getUser", (string username, Store store) => store.Locked(() => store.Users.GetValueOrDefault(username ?? string.Empty)));
app.MapGet("user/getFriends", (string username, Store store) => store.Locked(() => new FriendList
{
    Friends = store.Links.Where(link => link.Accepted && link.Involves(username)).Select(link =>
    {
        var friend = store.Users[link.OtherSide(username)];
        return new Friend { FriendID = friend.UserEmail, FriendDisplayName = friend.DisplayName, FriendProfilePic = friend.ProfilePicture };
    }).ToList()
}));
app.MapPost("user/editUser", (UserDetailsUpdateRequest request, Store store) => store.Locked(() =>
{
    if (!store.Users.TryGetValue(request.UserEmail ?? string.Empty, out var user))
    {
        return false;
    }
    user.Address = request.Address;
    user.MobileNumber = request.MobileNumber;
    Store.SetDisplayName(user, request.DisplayName);
    return true;
}));
app.MapPost("user/getUserPassword", (UsernameRequest request, Store store) => store.Locked(() =>
    store.Users.TryGetValue(request.Username ?? string.Empty, out var user) ? new ChangePasswordRespose { CurrentPassword = user.Password } : null));
app.MapPost("user/changeUserPassword", (ChangePasswordRequest request, Store store) => store.Locked(() =>
{
    if (!store.Users.TryGetValue(request.UserEmail ?? string.Empty, out var user) || user.Password != request.CurrentPassword
        || string.IsNullOrEmpty(request.NewPassword))
    {
        return false;
    }
    user.Password = request.NewPassword;
    return true;
}));
app.MapPost("user/searchConnections", (SearchRequest request, Store store) => store.Locked(() =>
    store.Users.Values
        .Where(user => !string.Equals(user.UserEmail, request.RequesterEmail, StringComparison.OrdinalIgnoreCase))
        .Where(user => user.UserEmail.Contains(request.SearchText ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            || (user.DisplayName ?? string.Empty).Contains(request.SearchText ?? string.Empty, StringComparison.OrdinalIgnoreCase))
        .Select(user => (User: user, Link: store.LinkBetween(request.RequesterEmail, user.UserEmail)))
        .Where(found => found.Link?.Blocked != true)
        .Select(found => new SimpleUserSearchDetails
        {
            UserEmail = found.User.UserEmail,
            DisplayName = found.User.DisplayName,
            ProfilePicture = found.User.ProfilePicture,
            ProfileLetters = Store.ProfileLetters(found.User.DisplayName),
            Status = found.Link == null ? FriendshipStatus.NotFriends : found.Link.Accepted ? FriendshipStatus.Friends : FriendshipStatus.Requested,
            RequestedBy = found.Link != null && string.Equals(found.Link.Requester, request.RequesterEmail, StringComparison.OrdinalIgnoreCase) ? RequestedBy.Me : RequestedBy.Other,
            LinkID = found.Link?.ID ?? 0,
            FriendSince = found.Link?.Since
        }).ToList()));
app.MapPost("user/addConnection", (AddConnecationRequest request, Store store) => store.Locked(() =>
{
    if (!store.Users.ContainsKey(request.RequesterEmail ?? string.Empty) || !store.Users.ContainsKey(request.ConnectionEmail ?? string.Empty)
        || store.LinkBetween(request.RequesterEmail, request.ConnectionEmail) != null)
    {
        return false;
    }
    store.Links.Add(new Link { ID = store.NextID(), Requester = request.RequesterEmail, Connection = request.ConnectionEmail });
    store.Notify(request.ConnectionEmail, $"{request.RequesterDisplayName} wants to connect with you.");
    return true;
}));
app.MapPost("user/acceptConnection", (ChangeConnectionRequest request, Store store) => store.Locked(() =>
{
    var link = store.Links.FirstOrDefault(link => link.ID == request.LinkID && !link.Accepted && !link.Blocked
        && string.Equals(link.Connection, request.RequesterEmail, StringComparison.OrdinalIgnoreCase));
    if (link == null)
    {
        return false;
    }
    link.Accepted = true;
    link.Since = DateTime.Now;
    store.Notify(link.Requester, $"{request.RequesterDisplayName} accepted your connection request.");
    return true;
}));
app.MapPost("user/removeConnection", (ChangeConnectionRequest request, Store store) => store.Locked(() =>
    store.Links.RemoveAll(link => link.ID == request.LinkID && link.Involves(request.RequesterEmail)) > 0));
app.MapPost("user/blockConnection", (ChangeConnectionRequest request, Store store) => store.Locked(() =>
{
    var link = store.Links.FirstOrDefault(link => link.ID == request.LinkID && link.Involves(request.RequesterEmail));
    if (link == null)
    {
        return false;
    }
    link.Blocked = true;
    link.Accepted = false;
    return true;
}));

// items
app.MapPost("items/add", (AddInventoryRequest request, Store store) => store.Locked(() =>
{
    var item = request.NewInventoryItem;
    var response = new AddInventoryResponce(System.Net.HttpStatusCode.OK);
    response.InsertItemResult = store.AddItem(item);
    if (response.InsertItemResult)
    {
        var ownership = request.NewInventoryItemOwnership;
        response.InsertOwnershipResult = store.SetOwner(ownership.ItemId, ownership.CurrentOwner);
        var partnership = request.NewInventoryItemPartnership;
        response.InsertPartnershipResult = partnership == null
            || store.AddPartnership(new Partnership { ItemID = partnership.ItemID, PartnerID = partnership.PartnerID, Presentage = partnership.Presentage });
        response.NotifyPartnershipResult = response.InsertPartnershipResult;
        store.AddImages(request.NewInventoryItemImages ?? new List<InventoryItemImage>());
        response.InsertItemVideoResult = item.VideoFilePath == null || File.Exists(Path.Combine(uploads, item.VideoFilePath));
    }
    response.OverallResult = response.InsertItemResult && response.InsertOwnershipResult && response.InsertPartnershipResult
        && response.NotifyPartnershipResult && response.InsertItemVideoResult;
    return response;
}));
app.MapPost("items/addItem", (InventoryItem item, Store store) => store.Locked(() => store.AddItem(item) && store.SetOwner(item.ID, item.AddedBy)));
app.MapPost("items/addItemImages", (List<InventoryItemImage> images, Store store) => store.Locked(() => store.AddImages(images)));
app.MapPost("items/updateOwnership", (Ownership ownership, Store store) => store.Locked(() => store.SetOwner(ownership.ItemId, ownership.CurrentOwner)));
app.MapPost("items/addPartnership", (Partnership partnership, Store store) => store.Locked(() => store.AddPartnership(partnership)));
app.MapGet("items/getMyInventoryItems", (string username, Store store) => store.Locked(() =>
    store.ItemsOwnedBy(username).Select(item => new InventoryItemForDisplay
    {
        ID = item.ID,
        Type = item.Type,
        Description = item.Description,
        CurrentWeightInCarat = item.CurrentWeightInCarat,
        Image = item.Image
    }).ToList()));
app.MapGet("items/getInventoryItem", (string itemId, Store store) => store.Locked(() => store.Items.GetValueOrDefault(itemId ?? string.Empty)));
app.MapPost("items/editItem", (InventoryItem edited, Store store) => store.Locked(() =>
{
    if (!store.Items.TryGetValue(edited.ID ?? string.Empty, out var item))
    {
        return false;
    }
    edited.Image = item.Image;
    edited.VideoFilePath = item.VideoFilePath;
    edited.HasAPartnership = item.HasAPartnership;
    edited.PartnershipID = item.PartnershipID;
    edited.AddedBy = item.AddedBy;
    edited.AddedDateTime = item.AddedDateTime;
    store.Items[edited.ID] = edited;
    return true;
}));
app.MapGet("items/getInventoryItemPartnership", (string itemId, Store store) => store.Locked(() =>
{
    var partnership = store.Partnerships.GetValueOrDefault(itemId ?? string.Empty);
    if (partnership != null && store.Users.TryGetValue(partnership.PartnerID, out var partner))
    {
        partnership.Partner = new SimpleUserDetails
        {
            UserEmail = partner.UserEmail,
            DisplayName = partner.DisplayName,
            ProfileLetters = Store.ProfileLetters(partner.DisplayName),
            ProfilePicture = partner.ProfilePicture
        };
    }
    return partnership;
}));
app.MapGet("items/getInventoryItemCreditSale", (string itemId) => Results.Json<CreditSale>(null));
app.MapGet("items/getInventoryItemVideo", (string itemId, Store store) => store.Locked(() =>
    Results.Json(store.Items.GetValueOrDefault(itemId ?? string.Empty)?.VideoFilePath)));
app.MapGet("items/getInventoryItemImages", (string itemId, Store store) => store.Locked(() =>
    store.Images.Where(image => image.ItemId == itemId).Select(image => image.ItemImage).ToList()));

// notifications
app.MapGet("notifications/get", (string username, Store store) => store.Locked(() =>
    store.Notifications.Where(notification => string.Equals(notification.User, username, StringComparison.OrdinalIgnoreCase))
        .Select(notification => notification.Item).OrderByDescending(item => item.ID).ToList()));
app.MapGet("notifications/getCount", (string username, Store store) => store.Locked(() =>
    store.Notifications.Count(notification => string.Equals(notification.User, username, StringComparison.OrdinalIgnoreCase) && !notification.Item.IsRead)));
app.MapGet("notifications/markAsRead", (int notificationID, Store store) => store.Locked(() =>
{
    var notification = store.Notifications.FirstOrDefault(notification => notification.Item.ID == notificationID);
    if (notification.Item == null)
    {
        return false;
    }
    notification.Item.IsRead = true;
    return true;
}));

// images (and videos): saved to disk, served under /videos
app.MapPost("images/upload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files["file"];
    if (file == null)
    {
        return new FileUploadResult { Uploaded = false };
    }
    string fileName = Path.GetFileName(file.FileName);
    using (var stream = File.Create(Path.Combine(uploads, fileName)))
    {
        await file.CopyToAsync(stream);
    }
    return new FileUploadResult { Uploaded = true, FileName = fileName };
});

app.Run();

public partial class Program
{
}

public class Link
{
    public int ID { get; set; }
    public string Requester { get; set; }
    public string Connection { get; set; }
    public bool Accepted { get; set; }
    public bool Blocked { get; set; }
    public DateTime? Since { get; set; }

    public bool Involves(string email) =>
        string.Equals(Requester, email, StringComparison.OrdinalIgnoreCase) || string.Equals(Connection, email, StringComparison.OrdinalIgnoreCase);

    public string OtherSide(string email) => string.Equals(Requester, email, StringComparison.OrdinalIgnoreCase) ? Connection : Requester;
}

public class Store
{
    private int lastID;

    public Dictionary<string, UserDetails> Users { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, (string Email, DateTime ExpiredOn)> Tokens { get; } = new();
    public List<Link> Links { get; } = new();
    public List<(string User, DisplayNotificationItem Item)> Notifications { get; } = new();
    public Dictionary<string, InventoryItem> Items { get; } = new();
    public Dictionary<string, string> Owners { get; } = new();
    public List<InventoryItemImage> Images { get; } = new();
    public Dictionary<string, Partnership> Partnerships { get; } = new();

    public T Locked<T>(Func<T> work)
    {
        lock (this)
        {
            return work();
        }
    }

    public int NextID() => ++lastID;

    public static void SetDisplayName(UserDetails user, string displayName)
    {
        user.DisplayName = displayName;
        string[] names = (displayName ?? string.Empty).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        user.FirstName = names.ElementAtOrDefault(0);
        user.LastName = names.ElementAtOrDefault(1);
    }

    public static string ProfileLetters(string displayName) =>
        string.Concat((displayName ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(name => char.ToUpper(name[0])).Take(2));

    public static string ToDataUrl(string base64) =>
        base64 == null || base64.StartsWith("data:") ? base64 : $"data:{(base64.StartsWith("/9j/") ? "image/jpeg" : "image/png")};base64,{base64}";

    public Link LinkBetween(string first, string second) =>
        Links.FirstOrDefault(link => link.Involves(first) && link.Involves(second));

    public void Notify(string user, string message) =>
        Notifications.Add((user, new DisplayNotificationItem { ID = NextID(), Message = message, CreatedDateTime = DateTime.Now }));

    public IEnumerable<InventoryItem> ItemsOwnedBy(string owner) =>
        Owners.Where(pair => string.Equals(pair.Value, owner, StringComparison.OrdinalIgnoreCase)).Select(pair => Items[pair.Key]);

    public bool AddItem(InventoryItem item)
    {
        if (string.IsNullOrWhiteSpace(item?.ID) || Items.ContainsKey(item.ID))
        {
            return false;
        }
        item.Image = ToDataUrl(item.Image);
        Items[item.ID] = item;
        return true;
    }

    public bool SetOwner(string itemId, string owner)
    {
        if (itemId == null || !Items.ContainsKey(itemId) || !Users.ContainsKey(owner ?? string.Empty))
        {
            return false;
        }
        Owners[itemId] = owner;
        return true;
    }

    public bool AddImages(List<InventoryItemImage> images)
    {
        if (images.Any(image => !Items.ContainsKey(image.ItemId ?? string.Empty)))
        {
            return false;
        }
        Images.AddRange(images.Select(image => new InventoryItemImage { ItemId = image.ItemId, ItemImage = ToDataUrl(image.ItemImage) }));
        return true;
    }

    public bool AddPartnership(Partnership partnership)
    {
        if (!Items.TryGetValue(partnership.ItemID ?? string.Empty, out var item) || !Users.ContainsKey(partnership.PartnerID ?? string.Empty))
        {
            return false;
        }
        partnership.Status = PartnershipStatus.OwnerRequested;
        Partnerships[item.ID] = partnership;
        item.HasAPartnership = true;
        item.PartnershipID = partnership.PartnerID;
        string owner = Owners.GetValueOrDefault(item.ID);
        string ownerName = owner != null && Users.TryGetValue(owner, out var user) ? user.DisplayName : owner;
        Notify(partnership.PartnerID, $"{ownerName} added you as a {partnership.Presentage}% partner of item {item.ID}.");
        return true;
    }
}
