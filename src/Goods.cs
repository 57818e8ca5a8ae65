/*
 * Holds a goods entry's public fields only, with no methods or other behaviour.
 */
using System.Security;
public class Goods{
	public int id;
	public int school;
	public int lv;
	public int proportion;
	public int number;
	public int token;
	public int price;
	public int store;
	public int[] dropType;
	public int[] dropRate;
	public int trigger;
	public int lid;
	public int icon;
}
