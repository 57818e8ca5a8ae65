/// <summary>
/// GetG1 to GetG3 each show their value as a plain integer, or, when the matching type exceeds 7,
/// as a percent of ten-thousandths followed by a space, so 1500 shows roughly as 15.00 %.
/// </summary>
public class GearSuit
{
	public int id,t1,g1,t2,g2,t3,g3;
	public string name;
	
	public string GetG1(){
		if(t1>7){
			return string.Format("{0:p} ",1.0f*g1/10000);
		}else{
			return g1.ToString();
		}
	}
	
	public string GetG2(){
		if(t2>7){
			return string.Format("{0:p} ",1.0f*g2/10000);
		}else{
			return g2.ToString();
		}
	}
	
	public string GetG3(){
		if(t3>7){
			return string.Format("{0:p} ",1.0f*g3/10000);
		}else{
			return g3.ToString();
		}
	}
	
	public GearSuit ()
	{
	}
}
