public enum InGameCurrency {
	coin = 0,
	gem,
	credit
}

public class ItemCost {
	public InGameCurrency currency;
	public int amount;

	public ItemCost(InGameCurrency _currency, int _amount){
		currency = _currency;
		amount = _amount;
	}
}

public static class StringFunction {
	//coins in 萬 and 億 once they grow long, cut to two decimals
	public static string MjCoinString(int amount){
		if(amount >= 100000000)
			return (amount / 1000000 / 100m).ToString("0.##") + "億";
		if(amount >= 10000)
			return (amount / 100 / 100m).ToString("0.##") + "萬";
		return amount.ToString("N0");
	}
}
