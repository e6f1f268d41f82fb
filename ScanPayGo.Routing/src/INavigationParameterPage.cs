/*
 * Lets a page receive a navigation parameter through a write-only property or a method.
 */
namespace ScanPayGo.Routing
{
	public interface INavigationParameterPage
	{
		object NavigationParameter { set; }

		void SetNavigationParameter(object navigationParameter);
	}
}
