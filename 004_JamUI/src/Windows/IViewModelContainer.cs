/*
 * Contract for objects that can be asked to refresh their view models.
 */
namespace Jam.UI.Windows
{
    public interface IViewModelContainer
    {
        void UpdateViewModels();
    }
}
