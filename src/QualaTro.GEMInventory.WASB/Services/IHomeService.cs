/*
 * Declares one async lookup returning item counts for the given owner.
 */
using System.Threading.Tasks;
using QualaTro.GEMInventory.Model;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IHomeService
    {
        Task<OwnItemsCount> GetOwnItemsCount(string owner);
    }
}
