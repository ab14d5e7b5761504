/*
 * Declares a view contract with parameterless Rearrange and Resize operations.
 */
namespace Quavatia
{
    public interface IElasticView
    {
        #region Methods

        void Rearrange();

        void Resize();

        #endregion
    }
}
