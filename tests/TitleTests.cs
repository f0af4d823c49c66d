using Xunit;

/// <summary>
/// The title screens through the canvas: keys in, state and highlighted row out.
/// </summary>
public class TitleTests {
	[Fact]
	public void TitleMenuMovesAndOpensStartMenu () {
		MainCanvas c = Game.canvas ();
		Assert.Equal (2, c.m_iState);
		Game.key (c, 0x80000);
		Assert.Equal (1, TUWnd2.m_ia2Pos [c.m_iWndTitleMenu]);
		Game.key (c, 0x20000);
		Game.key (c, 0x100000);
		Assert.Equal (3, c.m_iState);
		Game.key (c, 0x200000);
		Assert.Equal (2, c.m_iState);
		Game.key (c, 0x80000);
		Game.key (c, 0x100000);
		Assert.Equal (4, c.m_iState);
	}
}
