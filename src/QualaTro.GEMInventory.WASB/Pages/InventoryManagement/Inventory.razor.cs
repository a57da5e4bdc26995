/*
 * Page at /inventory, behind authorization, that lists the logged user's items. On initialization
 * it reads the username saved in browser local storage and asks the inventory service for that
 * user's items. IsLoading is true for the duration of the wait. A null result is replaced by an
 * empty list, so Items is never null for the markup.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;

namespace QualaTro.GEMInventory.WASB.Pages.InventoryManagement
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/inventory")]
    public partial class Inventory
    {
        /// <summary>
        /// The current page's crumb is disabled, so only Home acts as a link.
        /// </summary>
        private List<BreadcrumbItem> BreadcrumbItems = new List<BreadcrumbItem>() {
            new BreadcrumbItem("Home", href: "home", disabled: false),
            new BreadcrumbItem("Inventory", href: "inventory", disabled: true),
        };

        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public IInventoryService InventoryService { get; set; }

        public List<InventoryItemForDisplay> Items { get; set; } = new List<InventoryItemForDisplay>();
        public bool IsLoading { get; set; }

        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            var username = await LocalStorage.GetItemAsync<string>("username");
            Items = await InventoryService.GetMyInventoryItems(username) ?? new List<InventoryItemForDisplay>();
            IsLoading = false;
        }
    }
}
