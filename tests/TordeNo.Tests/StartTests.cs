/*
 * Checks that App.start reaches FSM_MENU with MenuMain as the current menu.
 */
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	public class StartTests
	{
		[Fact]
		public void theAppStartsThroughTheHostAndReachesTheMainMenu()
		{
			App.start();
			Assert.True(App.run(() => g.status == FSMStatus.FSM_MENU && g.menuManager.getCurrentMenu() is MenuMain));
		}
	}
}
