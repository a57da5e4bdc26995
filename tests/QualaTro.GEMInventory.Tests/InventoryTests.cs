/*
 * Test the inventory pages: adding an item through the AddItem form, listing items on Inventory,
 * showing one on ViewItem and saving changes on EditItem. Form input goes through PageTest's
 * label-based Fill and Click helpers, and through MudBlazor field components found by label or
 * adornment. Stored results are read back through IInventoryService. Items for the list, view and
 * edit pages are created directly with the AddItem helper, so only the first test covers the
 * form's own saving.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Pages.InventoryManagement;
using QualaTro.GEMInventory.WASB.Services;

namespace QualaTro.GEMInventory.Tests;

public class InventoryTests : PageTest
{
    [Fact]
    public async Task AddItemAddsAnItemAndWarnsWithoutAnID()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var cut = RenderPage<AddItem>();
        // Waits until the page has set IDPrefix to G- before any button is clicked.
        WaitFor(cut, () => Assert.Equal("G-", cut.FindComponent<AddItem>().Instance.IDPrefix));

        // Submitting before Generate ID checks the missing-ID warning.
        Click(cut, "Add Item");
        WaitFor(cut, () => Assert.Contains("New item must has an ID. Please click Generate ID to generate an ID", cut.Markup));

        Click(cut, "Generate ID");
        Fill(cut, "Description", "Blue sapphire");
        Fill(cut, "Color", "Blue");
        // The weight field is a MudTextField<double>, which Fill never reaches because it searches
        // only string fields.
        cut.FindComponents<MudBlazor.MudTextField<double>>().Single(field => field.Instance.Label == "Current Weight (In Carat)").Find("input").Change("2.5");
        Fill(cut, "Price", "1500");
        var uploads = cut.FindComponents<InputFile>();
        // The first InputFile is used for the key image and the second for the other images.
        uploads[0].UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, "key.png", contentType: "image/png"));
        // 600000 bytes is over 500KB whether that is counted as 500000 or 512000 bytes, so this
        // upload must be refused; the small file after it is accepted.
        uploads[1].UploadFiles(InputFileContent.CreateFromBinary(new byte[600000], "large.jpg", contentType: "image/jpeg"));
        WaitFor(cut, () => Assert.Contains("Please select images which size less than or equal 500KB", cut.Markup));
        uploads[1].UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 0xFF, 0xD8, 0xFF }, "side.jpg", contentType: "image/jpeg"));
        Click(cut, "Add Item");

        WaitFor(cut, () => Assert.Contains("successfuly added.", cut.Markup));
        var items = await Service<IInventoryService>().GetMyInventoryItems("ann@example.com");
        var item = Assert.Single(items);
        Assert.StartsWith("G-", item.ID);
        Assert.Equal("Blue sapphire", item.Description);
        // Only one extra image is stored, which shows the refused upload was not kept.
        Assert.Single(await Service<IInventoryService>().GetInventoryItemImages(item.ID));

        Click(cut, "Redirect to Inventory");
        WaitFor(cut, () => Assert.EndsWith("/inventory", Navigation.Uri));
    }

    [Fact]
    public async Task InventoryListsTheUsersItemsWithTheirLinks()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var empty = RenderPage<Inventory>();
        // An empty inventory is rendered first to check its placeholder text before any item
        // exists.
        WaitFor(empty, () => Assert.Contains("There are no items in your inventory yet.", empty.Markup));

        await AddItem("G-1", ItemType.Gem, "ann@example.com");
        // A fresh render is needed to pick up the item added through the service.
        var cut = RenderPage<Inventory>();

        WaitFor(cut, () => Assert.Contains("Blue sapphire", cut.Markup));
        var links = cut.FindAll("a").Select(link => link.GetAttribute("href")).ToList();
        Assert.Contains("view-item/G-1", links);
        Assert.Contains("edit-item/G-1", links);
        Assert.Contains("add-item", links);
    }

    [Fact]
    public async Task ViewItemShowsAnAddedItem()
    {
        await Register("ann@example.com", "Ann Perera");
        await Register("bob@example.com", "Bob Fernando");
        await SignIn("ann@example.com");
        await AddItem("G-1", ItemType.Gem, "ann@example.com", partner: "bob@example.com");

        var cut = RenderPage<ViewItem>(parameters => parameters.Add(page => page.ItemID, "G-1"));

        WaitFor(cut, () => Assert.Contains("Blue sapphire", cut.Markup));
        Assert.Contains("5 mm x 4 mm x 3 mm", cut.Markup);
        // The helper stores Cost as 1000 and Price as 1500; the page is expected to show the cost
        // formatted as LKR 1,000.00.
        Assert.Contains("LKR 1,000.00", cut.Markup);
        var page = cut.FindComponent<ViewItem>().Instance;
        // KeyImage and OtherImages are the stored base64 strings with data URL headers added for
        // PNG and JPEG.
        Assert.Equal("data:image/png;base64,iVBORw0KGgo=", page.KeyImage);
        Assert.Equal(new[] { "data:image/jpeg;base64,/9j/4AAQ" }, page.OtherImages);
        // The partner is stored by email but shown by display name, along with the 25 percent
        // share and the unacknowledged and credit-sale labels.
        Assert.Contains("Bob Fernando", cut.Markup);
        Assert.Contains("25 %", cut.Markup);
        Assert.Contains("PARTNER DID NOT ACKNOWLEDGE", cut.Markup);
        Assert.Contains("ADD TO CREDIT SALE", cut.Markup);
    }

    [Fact]
    public async Task EditItemSavesAChangedSizeAndDescription()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        await AddItem("G-1", ItemType.Gem, "ann@example.com");
        var stored = await Service<IInventoryService>().GetInventoryItem("G-1");
        // States are set through the service first, since the AddItem helper leaves them unset;
        // the edit page must then load both and keep them.
        stored.OriginalState = ItemState.Rough;
        stored.CurrentState = ItemState.Polished;
        Assert.True(await Service<IInventoryService>().EditItem(stored));
        var cut = RenderPage<EditItem>(parameters => parameters.Add(page => page.ItemID, "G-1"));
        // The stored size 5 mm x 4 mm x 3 mm is expected to be split into three millimetre fields
        // holding 5, 4 and 3.
        WaitFor(cut, () => Assert.Equal(new[] { 5.0, 4.0, 3.0 }, SizeFields(cut).Select(field => field.Instance.Value)));
        Assert.Equal(ItemState.Polished, cut.FindComponents<MudBlazor.MudSelect<ItemState>>().Single(select => select.Instance.Label == "Current State").Instance.Value);

        Fill(cut, "Description", "Pink sapphire");
        // Changing the third field to 2 must rebuild the size string as 5 mm x 4 mm x 2 mm.
        SizeFields(cut)[2].Find("input").Change("2");
        Click(cut, "Edit Item");

        WaitFor(cut, () => Assert.Contains("successfuly added.", cut.Markup));
        var item = await Service<IInventoryService>().GetInventoryItem("G-1");
        Assert.Equal("Pink sapphire", item.Description);
        Assert.Equal("5 mm x 4 mm x 2 mm", item.Size);
        Assert.Equal((ItemState.Polished, ItemState.Rough), (item.CurrentState, item.OriginalState));
        // The key image must survive an edit that never touched it.
        Assert.Equal("data:image/png;base64,iVBORw0KGgo=", item.Image);
    }

    /// <summary>
    /// Picks the size fields by their mm adornment, in rendered order, which keeps the carat weight
    /// field out.
    /// </summary>
    private static IReadOnlyList<IRenderedComponent<MudBlazor.MudTextField<double>>> SizeFields(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut)
        => cut.FindComponents<MudBlazor.MudTextField<double>>().Where(field => field.Instance.AdornmentText == "mm").ToList();
}
