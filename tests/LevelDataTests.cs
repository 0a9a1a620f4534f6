using System.Collections;
using Xunit;
using ZenraTra;

public class LevelDataTests
{
    [Fact]
    public void MetaJsonReadsBackAsWritten()
    {
        var lsd = new LevelSaveData { name = "Maze", id = 42, pacEscape = 3, password = "pw", camOx = 2, isFullDark = 1, timeLimit = 90 };
        var back = new LevelSaveData();
        back.LoadHashtable(MiniJSON_Old.JsonDecode(MiniJSON_Old.JsonEncode(lsd.ToHashtable())) as Hashtable);
        Assert.Equal(("Maze", 42, 3, "pw", 2, 1, 90),
            (back.name, back.id, back.pacEscape, back.password, back.camOx, back.isFullDark, back.timeLimit));
    }
}
