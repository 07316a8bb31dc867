//the player's saved state
public class MjSave {
	public static MjSave instance = new MjSave();
	public string playerName;
	public int level;
	public int coin;
	public int gem;
	public int credit;

	/// <summary>
	/// Any currency other than coin or gem goes to credit, and a negative amount takes away.
	/// </summary>
	public static void earnCurrency(InGameCurrency currency, int amount){
		if(currency == InGameCurrency.coin)
			instance.coin += amount;
		else if(currency == InGameCurrency.gem)
			instance.gem += amount;
		else
			instance.credit += amount;
	}
}
