using Dordevel;
using Xunit;

public class MenuTests : GameTest
{
    private const string Parks = "Canvas/ParksListScreen/Parks/Content/";

    [Fact]
    public void StartShowsTheParksListWithPricesCoinsAndMusic()
    {
        Start();

        var shown = Shown();
        Assert.Contains(Parks + "ParkCard(Clone)/Title/Label: 魔力大陆", shown);
        Assert.Contains(Parks + "ParkCard(Clone)#2/Title/Label: 守夜城堡", shown);
        Assert.Contains(Parks + "ParkCard(Clone)#2/PriceBadge/Price: 5000", shown);
        Assert.DoesNotContain(Parks + "ParkCard(Clone)/PriceBadge/Price: 0", shown);
        Assert.Contains("Canvas/Coins/Value: 0", shown);
        Assert.Contains("Canvas/ParksListScreen/SpecialOfferButton/Label: 特别优惠", shown);
        Assert.Contains("sound: menuMusic (loop), volume 1", shown);
    }
}
