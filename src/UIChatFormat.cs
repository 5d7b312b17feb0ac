/*
 * Lays out a chat bubble made of a label with inline emoji and a background sprite sized to the
 * label. CalculateExpressionPos wraps the text at 176 pixels of a 20-pixel font and turns each
 * "#e" code with a three-digit id into four spaces. It records each emoji's x and line, sets the
 * label, resizes the background and spawns emoji from the "face" template. CalculateLabel is the
 * path without emoji.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIChatFormat : MonoBehaviour {
	private UILabel mLabelText;
	private UISprite mSpriteBG;

	private string space = "    ";

	[HideInInspector]
    public bool isRecord = false;	//是否是录音文本

	private List<string> lineList;
	private List<Vector3> eList;
	private Dictionary<int, bool> expInLine;
	private Dictionary<int, float> mapWidth;
	private Vector3 bgCachePosition;

	[HideInInspector]
	public Vector2 backgroundOffset;

	[HideInInspector]
	public bool isCreater = false;
	[HideInInspector]
	public GameObject emotion;
	private Transform emoticonRoot;
    private int BASELINEWIDTH;

	private int recordHeight = 20;
	private int recordWidth = 160;

	private float _x;

	private float m_offsetX = 0;

	private GameObject table;

	void Awake()
	{
		mLabelText = transform.Find("Label").GetComponent<UILabel>();
		mSpriteBG = transform.Find("Background").GetComponent<UISprite>();

		bgCachePosition = mSpriteBG.transform.localPosition;
		emotion = transform.Find("face").gameObject;
		emoticonRoot = transform.Find("emotions");
		BASELINEWIDTH = 200;

		lineList = new List<string> ();
		eList = new List<Vector3>();
		mapWidth = new Dictionary<int, float> ();
		expInLine = new Dictionary<int, bool> ();
		backgroundOffset = new Vector2 (20, 20);
		table = gameObject.transform.parent.gameObject;

		// A TopRight pivot marks a right-aligned bubble, and for such a bubble emoji x is taken
		// relative to its line's width.
		isCreater = mLabelText.pivot == UIWidget.Pivot.TopRight;
        
		float screenRatio = (float)Screen.width / Screen.height;
		float widthRatio = 1280f / Screen.width;
		float heightRatio = 720f / Screen.height;

		// Compared with 1280x720, a screen narrower than 16:9 uses 1280/width and a wider one uses
		// 720/height, so 1024x768 gives 1.25.
		_x = 1;
		if (screenRatio < 16f / 9)
		{
			_x = widthRatio;
		} else if (screenRatio > 16f / 9) {
			_x = heightRatio;
		}
	}
	
	public void CalculateExpressionPos(ref string text)
	{
		// Setting NGUIText's font and size lets CalculatePrintedSize below measure in the same
		// units as the wrap limit.
		NGUIText.finalSize = 20;
		int OneLineHeight = 20;
		NGUIText.dynamicFont = mLabelText.trueTypeFont;
		mLabelText.supportEncoding = false;
		
		lineList.Clear();
		eList.Clear();
		int index = 0;
		int lastWidth = 0;
		int lastIndex = 0;
		string line = string.Empty;
		int width = 0;
		int length = text.Length;
		int exprIndex;
		
		int spaceNum = 0;
		int spaceIndex = 0;
		
		// Old emoji are hidden first because Destroy only takes effect at the end of the frame.
		foreach (Transform e in emoticonRoot) {
			e.gameObject.SetActive (false);
			Destroy (e.gameObject);
		}
		
		for (int i = 0; i < length; i++) {			
			// A code needs all five characters inside the text, so i + 4 < length, and "#e012"
			// parses to id 12. A non-numeric code stays as text. Id 0 is replaced with spaces but
			// gets no emoji.
			if (text[i] == '#' && i + 4 < length && text [i+1] == 'e') {
				string next = text.Substring (i + 2, 3);
				
				int emojiId = 0;
				Vector3 pos = Vector3.zero;
				
				if (int.TryParse (next, out emojiId)) {					
					float cameraX = 0;
					text = text.Remove (i, 5);
					text = text.Insert (i, space);
					length = text.Length;
					
					// lastWidth is the printed width from the line start to the code. At 176 or
					// less the emoji stays on this line at that x, and spaceNum counts it so 2.5
					// is taken off the stored line width.
					lastWidth = Mathf.RoundToInt(NGUIText.CalculatePrintedSize (text.Substring (lastIndex, i - lastIndex)).x);
					
					if(lastWidth > (BASELINEWIDTH - 24)) {
						width = BASELINEWIDTH;
						line = text.Substring(lastIndex, i - lastIndex+1) ;
						lineList.Add(line);
						
						mapWidth[index] = lastWidth - spaceNum*2.5f;
						spaceNum = 0;
						
						// Here lastWidth is already over 176, so this branch is taken only from
						// 200 up. Between 177 and 199 the emoji stays at the end of the current
						// line.
						if(lastWidth <= (BASELINEWIDTH - 24) || lastWidth >= BASELINEWIDTH) {
							cameraX = 0;
							index++;
							lastIndex = i;
							pos.x = cameraX - m_offsetX;
							pos.y = index;
							pos.z = emojiId;
						} else {
							cameraX = lastWidth;
							lastIndex = i + space.Length;
							pos.x = cameraX - m_offsetX;
							pos.y = index;
							pos.z = emojiId;
							index++;
						}
					} else {
						cameraX = lastWidth;
						
						pos.x = cameraX - m_offsetX;
						pos.y = index;
						pos.z = emojiId;
						spaceNum ++;
					}
				}
				
				if (emojiId != 0) {
					eList.Add (pos);
				}
				
				if (!expInLine.ContainsKey (index)) {
					expInLine.Add (index, true);
				}	
				
			} else {
				if (i - lastIndex < 0) {
					continue;
				}
				
				string testStr = text [i].ToString ();
                // Whitespace, period, comma, hyphen and the full-width comma and period are break
                // candidates, and the last one seen becomes the wrap point.
                if (Regex.IsMatch(testStr, @"(\s|\.|\,|-|，|。)"))
				{
					spaceIndex = i;
				}

				Vector2 size = NGUIText.CalculatePrintedSize (text.Substring (lastIndex, i - lastIndex));
				float curWidth = Mathf.RoundToInt(NGUIText.CalculatePrintedSize (text.Substring (lastIndex, i - lastIndex+1)).x);
				// Past 176 pixels the line is cut after the last break candidate, or at this
				// character if there is none, and its width minus 2.5 per emoji goes into
				// mapWidth.
				if (curWidth > (BASELINEWIDTH - 24)) {
					if (spaceIndex != 0) {
						i = spaceIndex;
						curWidth = Mathf.RoundToInt(NGUIText.CalculatePrintedSize (text.Substring (lastIndex, i - lastIndex+1)).x);
					}					
					width = BASELINEWIDTH;
					line = text.Substring(lastIndex, i - lastIndex+1);
					lineList.Add (line);
					lastIndex = i + 1;
					spaceIndex = 0;
					
					mapWidth[index] = curWidth - spaceNum*2.5f;
					spaceNum = 0;
					
					index++;
				}
				
				// The last character closes the final line. width becomes the larger of 200 (set
				// once any line has wrapped) and this line plus 20, and it is at least 160 for
				// recording text.
				if (i == length - 1) {
					if (i - lastIndex < 0) {
						continue;
					}
					
					line = text.Substring(lastIndex, i - lastIndex + 1);					
					lineList.Add (line);
					int currentWidth = System.Convert.ToInt32 (curWidth + backgroundOffset.x);

					if (width < currentWidth)
						width = currentWidth;
					
					if (isRecord && width < recordWidth) {
						width = recordWidth;
					}
					
					mapWidth[index] = curWidth - spaceNum*2.5f;
					
					index++;
				}
			}
		}
		
		string lines = string.Empty;
		
		for (int i = 0; i < lineList.Count; ++i) {
			lines += lineList[i];
			
			if(i != lineList.Count -1)
				lines += "\n";
		}
		
		mLabelText.text = lines;
		
		mLabelText.UpdateNGUIText();
		
		mSpriteBG.width = mLabelText.width+60;
		mSpriteBG.height = mLabelText.height+40;
		
		
		// x is the recorded offset, minus the line width for right-aligned bubbles, shifted left
		// 2.5 per earlier emoji and divided by _x. y drops 20 * _x per line.
		for(int count = eList.Count, i = 0; i < count; i ++) {
			GameObject emo = CreateEmotion ( System.Convert.ToInt32(eList[i].z) );
			float posX = isCreater ? eList[i].x - mapWidth[ System.Convert.ToInt32(eList[i].y) ] : eList[i].x;
			emo.transform.localPosition = new Vector3 ( (posX - 2.5f * i) / _x, -eList[i].y * OneLineHeight * _x, -1);
		}


		// The emoji root moves to x = 20 - width/2 and y = -8.5, so with width 200 it sits at x
		// -80.
		emoticonRoot.localPosition = -new Vector3(width/2f - 20, 8.5f, 0);

	}
	
	protected GameObject CreateEmotion(int id)
	{
		GameObject emo = GameObject.Instantiate (emotion) as GameObject;
		emo.name = id.ToString ();
		emo.transform.parent = emoticonRoot;
		emo.transform.localRotation = Quaternion.identity;
		// Scale is the current font size over 32, so size 20 gives 0.625.
		emo.transform.localScale = Vector3.one * NGUIText.fontSize/32;
		emo.name = id.ToString ();
		emo.SetActive (true);
		// The sprite name comes from the emoji data pool entry for id: the still frame is that
		// name plus "01", and the animation uses the name as its prefix.
		DataPoolVariable dataPoolVariable = DataPoolMgr.FindByKey(DataPoolMgr.EDataPoolStore.Element, "emoji", id );
        string strname = dataPoolVariable.MemberOf("emoji_name").ToString();    //图片名
		GameObject pic = ECUnityHelper.FindChild (emo,"pic");
		pic.GetComponent<UISprite>().spriteName = strname + "01";
		pic.GetComponent<UISpriteAnimation> ().namePrefix = strname;
		return emo;
	}

	public void CalculateLabel(ref string text){
		NGUIText.finalSize = 20;
		NGUIText.dynamicFont = mLabelText.trueTypeFont;
		// Unlike the emoji path, markup encoding is on here, and any emoji from an earlier layout
		// are removed.
		mLabelText.supportEncoding = true;
		
		foreach (Transform e in emoticonRoot) {
			e.gameObject.SetActive (false);
			Destroy (e.gameObject);
		}
		
		mLabelText.text = text;
		mLabelText.UpdateNGUIText();
		mSpriteBG.width = mLabelText.width+60;
		mSpriteBG.height = mLabelText.height+40;
	}
}
