using System.Collections;
using System.Xml;
using UnityEngine;
using Xunit;

// The core data layer: XML replies into beans, errors into the response, models into the data holders.
public class DataLayerTests
{
    public DataLayerTests()
    {
        TestGame.start();
        GameData.init();
        Comm.init(TestGame.host());
        Comm.initUrl(TestGame.server.baseUrl);
    }

    static Response parse(string xml)
    {
        // The Response only serves as a container here; only the root's children are converted,
        // and the error path through procXml is tested on its own.
        Response res = new Response(1, "test", null, 1, null);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        GameData.xmlToData(res, doc.DocumentElement);
        return res;
    }

    [Fact]
    public void replyWithBeanListAndNestedListBecomesBeans()
    {
        Response res = parse("<r><player id=\"7\" name=\"劉備\" silver=\"1500\" ap_update_at=\"1700000000\"/>"
            + "<card_list><card card_id=\"1001\" level=\"3\"/><card card_id=\"1099\"/></card_list>"
            + "<shop id=\"2\" name=\"市場\"><item_list><item idx=\"1\" shop_item_id=\"5\" name=\"AP\" reward=\"a0*10\"/></item_list></shop></r>");

        Player player = (Player)res.data["player"];
        Assert.Equal(7, player.id);
        Assert.Equal("劉備", player.name);
        Assert.Equal(1500, player.silver);
        Assert.Equal(1700000000L, player.ap_update_at);
        // Attributes missing from the XML leave defaults: an empty guild_name here, and a level of
        // 0 for the second card.
        Assert.Equal("", player.guild_name);

        ArrayList cards = (ArrayList)res.data["card_list"];
        Assert.Equal(2, cards.Count);
        Assert.Equal(3, ((Card)cards[0]).level);
        Assert.Equal(0, ((Card)cards[1]).level);

        Shop shop = (Shop)res.data["shop"];
        Assert.Equal("市場", shop.name);
        // The shop's nested item_list is reachable through getItemOne by the item's idx.
        Assert.Equal("a0*10", shop.getItemOne(1).reward);
    }

    [Fact]
    public void floatsParseInTheInvariantCulture()
    {
        // German culture writes decimals with a comma, so a culture-dependent parse of "1.25"
        // would not give 1.25.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Response res = parse("<r><weightModel_list><weightModel id=\"1\" level=\"2\" value=\"1.25\"/></weightModel_list></r>");
        Assert.Equal(1.25f, ((WeightModel)((ArrayList)res.data["weightModel_list"])[0]).value);
    }

    [Fact]
    public void errorMessageSetsStatusAndLeavesNoData()
    {
        Response res = new Response(1, "test", null, 1, null);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<r><message type=\"5\">シルバーが足りません</message></r>");
        // A message element turns the reply into an error: its type attribute becomes error_code,
        // its text becomes message, and no data is kept.
        GameData.procXml(res, doc);
        Assert.Equal(Response.Status.Error, res.status);
        Assert.Equal(5, res.error_code);
        Assert.Equal("シルバーが足りません", res.message);
        Assert.Null(res.data);
    }

    [Fact]
    public void cardModelsAreFoundThroughCardData()
    {
        ModelLoader.procModel("card", "<r><cardModel_list><cardModel id=\"1001\" type=\"army\" name1=\"劉備\" image=\"liubei\" grade=\"3\"/></cardModel_list>"
            + "<cardLevel_list><cardLevel grade=\"3\" level=\"2\" data=\"1.1\"/></cardLevel_list><cardRein_list/></r>");
        Assert.Equal("劉備", CardData.getModel(1001).name1);
        Assert.Equal("劉備", CardData.getImageCardModel("liubei").name1);
        // Card levels are looked up by grade and level; here grade 3, level 2 gives 1.1.
        Assert.Equal(1.1f, CardData.getCardLevelData(3, 2));
    }
}
