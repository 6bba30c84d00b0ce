/*
 * Page view models expose a read-only Name and a settable IsActive flag.
 */
namespace GenericNet.ViewModel
{
    public interface IPageViewModel
    {
        #region properties

        string Name { get; }

        bool IsActive { get; set; }

        #endregion
    }
}
