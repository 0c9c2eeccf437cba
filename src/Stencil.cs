/// <summary>
/// One row of the stencil table (Data/DataStencil.xml): type 0 is a role, type 1 an item; coin is
/// the price and view the count of rewarded ads that unlocks it.
/// </summary>
public class Stencil
{
    public int id;
    public int type;
    public string name;
    public string pic;
    public int coin;
    public int view;
}
