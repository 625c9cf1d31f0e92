/// <summary>
/// 弹簧模式开关。
/// </summary>
public class SpringModeCon {
	public static SpringModeCon main = new SpringModeCon ();
	public bool isSpringMode;
}
