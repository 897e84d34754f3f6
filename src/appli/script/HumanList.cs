/*
 * Builds a customer record from one comma-separated line: a money range, seven panel values, then
 * a jagged table of value pairs sized by counts in the text.
 */
using Convert = System.Convert;
using UnityEngine;
using mySystem;
using mySystem.surface;
using mySystem.ui;
using appli.obj;

namespace appli.script
{
	/**
	  顧客の基本情報
	  */
	public class HumanList
	{
		public static readonly int ADD_FEELING = 0;//1と同時に使えない
		public static readonly int ADD_MONEY = 1;//0と同時に使えない

		public int useMinMoney;//いくら以上
		public int useMaxMoney;//いくら以下
		public int [] panelParam;
		public int [][][] addParam;
		public static readonly int MAX_LV = 7;

		public HumanList()
		{
			useMinMoney = -1;
			useMaxMoney = -1;
			// Fixed at seven entries, so load reads exactly seven values after the two money
			// bounds.
			panelParam = new int [MAX_LV];
			addParam = new int [MAX_LV][][];
		}

		/** テキストからオブジェクト生成 */
		public static HumanList load(string text)
		{
			HumanList rtn = new HumanList ();
			string [] data = MyCanvas.split (text, ",");
			int cnt = 0;
			
			rtn.useMinMoney = int.Parse (data [cnt++]);
			rtn.useMaxMoney = int.Parse (data [cnt++]);

			for (int i = 0; i < rtn.panelParam.Length; i++) {
				rtn.panelParam [i] = int.Parse (data [cnt++]);
			}
			
			// Replaces the constructor's array with one whose row count comes from the text; each
			// row starts with its pair count, so the tail 2,1,5,9,0 gives a row holding {5,9} and
			// an empty row.
			rtn.addParam = new int [int.Parse (data [cnt++])][][];
			for (int i = 0; i < rtn.addParam.Length; i++) {
				rtn.addParam [i] = new int [int.Parse (data [cnt++])][];
				for (int j = 0; j < rtn.addParam [i].Length; j++) {
					rtn.addParam [i] [j] = new int [2];
					rtn.addParam [i] [j] [0] = int.Parse (data [cnt++]);
					rtn.addParam [i] [j] [1] = int.Parse (data [cnt++]);
				}
			}
			
			return rtn;
		}
	}
}
