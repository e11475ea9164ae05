/*
 * Applies the line type chosen in the inspector to the required InputField at start, then moves
 * its text cursor to the end.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (InputField))]
public class InputSet : MonoBehaviour {
	InputField my;
	public InputField.LineType linetype = InputField.LineType.MultiLineSubmit;
	void Start () {
		//先得到inputfield组件，
		my = transform.GetComponent<InputField> ();
		//在设置换行属性，不同属性 设置不同功能
		my.lineType = linetype;
		//文本框设置文本到最尾端显示
		my.MoveTextEnd (true);
	}
	
}
