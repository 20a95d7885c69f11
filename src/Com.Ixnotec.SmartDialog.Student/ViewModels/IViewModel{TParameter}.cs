/*
 * Adds a Prepare overload taking a TParameter; contravariant, so a broader parameter type fits.
 */
namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    public interface IViewModel<in TParameter> : IViewModel
    {
        void Prepare(TParameter parameter);
    }
}
