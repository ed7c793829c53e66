using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void StartSceneLogsInAndOpensLobbyWhoseTitleGrows()
    {
        Start();
        string screen = Type("wait 1", "show");
        Assert.Contains("== scene Client_Lobby", screen);
        Assert.Contains("text Title: SHIPS [size 177]", screen);
    }
}
