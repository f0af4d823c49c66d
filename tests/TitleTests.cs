using Xunit;

/// <summary>
/// The title screens through the canvas: keys in, state and highlighted row out.
/// </summary>
public class TitleTests {
	[Fact]
	public void TitleMenuMovesAndOpensStartMenu () {
		MainCanvas c = Game.canvas ();
		Assert.Equal (2, c.m_iState);
		Game.key (c, Play.Down);
		Assert.Equal (1, TUWnd2.m_ia2Pos [c.m_iWndTitleMenu]);
		Game.key (c, Play.Up);
		Game.key (c, Play.Ok);
		Assert.Equal (3, c.m_iState);
		Game.key (c, Play.Esc);
		Assert.Equal (2, c.m_iState);
		Game.key (c, Play.Down);
		Game.key (c, Play.Ok);
		Assert.Equal (4, c.m_iState);
	}
}
