/*
 * Declares a filter that maps one double to another and reports whether it is enabled.
 */
namespace Quavatia
{
	public interface IFilter
	{
        #region Properties

        bool IsEnabled { get; }

        #endregion

        #region Methods

        double Map(double value);


        #endregion
    }
}
