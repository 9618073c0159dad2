using Xunit;

public class DataAccessLayerTests : StandInTest
{
    [Fact]
    public void GetColumnValueConvertsInt64AndLeavesOtherTypes()
    {
        var da = new DataAccessLayer();
        Assert.Equal(42L, da.GetColumnValue("42", "System.Int64"));
        Assert.Null(da.GetColumnValue(42, "System.String"));
    }
}
