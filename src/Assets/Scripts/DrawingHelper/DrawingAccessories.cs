/*
 * Turns string-valued layout attributes into concrete numbers and Unity GUI settings for GUIText
 * and GUITexture objects. Percentages or plain numbers become sizes and positions relative to a
 * base area, alignment and reference-mode keywords shift coordinates, and hex codes become colors.
 * Text goes through GetTextWithAttribute, which parses inline font and border tags with
 * GetTagKeyAndValue and then applies them with ApplyTextAndAttribute, returning extra outline
 * GameObjects. EffectToBorderElement has to run after the main GUIText is final, because it copies
 * that text's state onto those outlines. GetOverText resizes or wraps text by repeatedly measuring
 * the GUIText screen rect against the GUITexture pixel inset. All members are static and share no
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DrawingHelper;
using System;

using TextAnchor = UnityEngine.TextAnchor;

namespace DrawingHelper {
    public class DrawingAccessories {
        /// <summary>
        /// Reads Width and Height as percentages of BaseWidth and BaseHeight, whether or not they
        /// carry a '%' sign. A plain number such as "25" parses directly; otherwise the digits
        /// before the first '%' are parsed. Example: Width "50%" with BaseWidth 800 parses to 50
        /// and yields 800 * 50 / 100 = 400. A string that parses in neither form leaves the result
        /// at 0, because a failed float.TryParse writes 0 to its out argument. Width and Height
        /// must not be null, since both are trimmed first.
        /// </summary>
        public static void GetPlaneSize(string Width, string Height, float BaseWidth, float BaseHeight, out float ResultWidth, out float ResultHeight) {
            // A bare "%" with nothing before it stands for the whole base dimension.
            if (Height.Trim() == "%") {
                Height = "100%";
            }

            if (Width.Trim() == "%") {
                Width = "100%";
            }

            string strBufferWidth = string.Empty;
            string strBufferHeight = string.Empty;

            // The whole-string parse runs first, so the '%' branch is reached only when that parse
            // fails and a '%' is present; any text after the '%' is ignored.
            if (!float.TryParse(Width, out ResultWidth) && Width.IndexOf('%') != -1) {
                strBufferWidth = Width.Substring(0, Width.IndexOf('%'));
                float.TryParse(strBufferWidth, out ResultWidth);
            }
            if (!float.TryParse(Height, out ResultHeight) && Height.IndexOf('%') != -1) {
                strBufferHeight = Height.Substring(0, Height.IndexOf('%'));
                float.TryParse(strBufferHeight, out ResultHeight);
            }

            // Negative widths collapse to 0. Width needs a strictly positive value and Height a
            // non-negative one, but a zero value gives 0 through either branch, so both end at 0
            // for zero or negative input.
            if (ResultWidth > 0) {
                ResultWidth = BaseWidth * ResultWidth / 100;
            }
            else {
                ResultWidth = 0;
            }

            if (ResultHeight >= 0) {
                ResultHeight = BaseHeight * ResultHeight / 100;
            }
            else {
                ResultHeight = 0;
            }
        }

        /// <summary>
        /// Parses inline font and border markup out of OrginalText with GetTagKeyAndValue, then
        /// writes the plain text and the parsed attributes onto DrawingText through
        /// ApplyTextAndAttribute. FontSize is overwritten only when a size attribute is present.
        /// BorderObjects receives the outline GameObjects created for any border width. Pass them,
        /// together with the finished text object, to EffectToBorderElement so they take on its
        /// text and font.
        /// </summary>
        public static void GetTextWithAttribute(string OrginalText, GameObject DrawingText, GameObject DrawingInstance, ref string FontSize, out GameObject EditedSetText, out System.Collections.ArrayList BorderObjects) {
            TextAndAttribute textAndAttribute = GetTagKeyAndValue(OrginalText);

            ApplyTextAndAttribute(textAndAttribute, DrawingText, DrawingInstance, ref FontSize, out EditedSetText, out BorderObjects);
        }

        /// <summary>
        /// Adjusts an already filled GUIText to the pixel inset of DrawingInstance's GUITexture
        /// according to OverText. "fit" scales the font so one line matches the inset width.
        /// "flowreturn" inserts line breaks where a line reaches the inset width less 20 pixels.
        /// "fitreturn" wraps the same way and then shrinks the font until the block fits the inset
        /// height. Every step measures through GUIText.GetScreenRect, so results depend on the
        /// rendered font. Any other OverText value only applies the zero-size font rules.
        /// </summary>
        public static void GetOverText(string OverText, GameObject DrawingText, GameObject DrawingInstance, out GameObject EditedSetText) {
            // The margin depends on text length: under 20 characters gives 10 pixels, over 20
            // gives 15, and exactly 20 leaves it at 0.
            int MarginSize = 0;
            if (DrawingText.GetComponent<GUIText>().text.Length < 20) {
                MarginSize = 10;
            }
            if (DrawingText.GetComponent<GUIText>().text.Length > 20) {
                MarginSize = 15;
            }

            string settedText = string.Empty;

            // A font size of 0 is replaced by the default from GetFontSize, one eighteenth of the
            // inset height, so the measuring loops start from a real size.
            if (DrawingText.GetComponent<GUIText>().fontSize == 0) {
                DrawingText.GetComponent<GUIText>().fontSize = GetFontSize(null, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
            }

            // Two passes settle the size. First the font grows one step at a time while the text
            // is narrower than the inset width less the margin; then it shrinks while the text is
            // wider than the inset width plus the margin. Example: with a 300 pixel inset and
            // margin 10, growth stops once the text is at least 290 wide, and shrinking stops at
            // 310 or less.
            if (OverText == "fit" && DrawingText.GetComponent<GUIText>().text.Length > 0) {
                while (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width - MarginSize) {
                    DrawingText.GetComponent<GUIText>().fontSize++;
                }

                while (DrawingText.GetComponent<GUIText>().GetScreenRect().width > DrawingInstance.GetComponent<GUITexture>().pixelInset.width + MarginSize) {
                    DrawingText.GetComponent<GUIText>().fontSize--;
                }
            }

            // The trimmed text is rebuilt character by character. The GUIText holds only the
            // current line so its screen width can be measured, while settedText collects the full
            // result with its newlines.
            if (OverText == "flowreturn") {
                string buffer = DrawingText.GetComponent<GUIText>().text.Trim();
                DrawingText.GetComponent<GUIText>().text = null;

                for (int mm = 0; mm < buffer.Length; mm++) {
                    // A character is appended while the measured line is narrower than the inset
                    // width less 20 pixels. Once it is not, a newline is placed before this
                    // character and the measured line is cleared, so the following characters are
                    // measured as a new line. Example: with a 200 pixel inset, the break comes at
                    // the first character after the line reaches 180 pixels.
                    if (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width - 20) {
                        DrawingText.GetComponent<GUIText>().text += buffer[mm].ToString();
                        settedText += buffer[mm].ToString();
                    }
                    else {
                        settedText = settedText + "\n" + buffer[mm].ToString();
                        DrawingText.GetComponent<GUIText>().text = null;
                    }
                }
                // The wrapped string replaces the measuring text only after the loop, so the
                // GUIText shows all lines at once.
                DrawingText.GetComponent<GUIText>().text = string.Empty;
                DrawingText.GetComponent<GUIText>().text = settedText;
            } else if (OverText == "fitreturn") {
                // Wraps exactly as the "flowreturn" branch does, ahead of the height check below.
                string buffer = DrawingText.GetComponent<GUIText>().text.Trim();
                DrawingText.GetComponent<GUIText>().text = null;

                for (int mm = 0; mm < buffer.Length; mm++) {
                    if (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width - 20) {
                        DrawingText.GetComponent<GUIText>().text += buffer[mm].ToString();
                        settedText += buffer[mm].ToString();
                    }
                    else {
                        settedText = settedText + "\n" + buffer[mm].ToString();
                        DrawingText.GetComponent<GUIText>().text = null;
                    }
                }
                DrawingText.GetComponent<GUIText>().text = settedText;

                // Shrinking starts only when the wrapped block is taller than the inset. It then
                // continues until the block is within the inset height less the margin, or until
                // the font size reaches 0.
                if (DrawingText.GetComponent<GUIText>().GetScreenRect().height > DrawingInstance.GetComponent<GUITexture>().pixelInset.height) {
                    while (DrawingText.GetComponent<GUIText>().GetScreenRect().height > DrawingInstance.GetComponent<GUITexture>().pixelInset.height - MarginSize && DrawingText.GetComponent<GUIText>().fontSize > 0) {
                        DrawingText.GetComponent<GUIText>().fontSize--;
                    }
                }
            }

            // A size of 0 or less, which the shrinking loop above can leave, is raised step by
            // step until one line's width reaches the inset width less the margin.
            if (DrawingText.GetComponent<GUIText>().fontSize <= 0) {
                while (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width - MarginSize) {
                    DrawingText.GetComponent<GUIText>().fontSize++;
                }
            }

            // The same GameObject that came in is returned, now carrying the adjusted size and
            // text.
            EditedSetText = DrawingText;
        }

        /// <summary>
        /// Copies the finished state of the main GUIText onto each outline object so the outlines
        /// match the text they surround: its text, size, alignment, anchor, enabled flag and, when
        /// set, its font. Call it after the main text is final, for example after GetOverText,
        /// because later changes to DrawingText are not copied. DrawingText is read before the null
        /// check, so it must exist even when BorderObjects is null.
        /// </summary>
        public static void EffectToBorderElement(ArrayList BorderObjects, GameObject DrawingText) {
            string BaseText = DrawingText.GetComponent<GUIText>().text;
            int BaseFontSize = DrawingText.GetComponent<GUIText>().fontSize;
            // Outlines are placed at x and y 0 with a z just below the main text's, which fixes
            // their draw order relative to it. Their visible displacement comes from the pixel
            // offsets set when they were created.
            Vector3 BasePosition = new Vector3(0, 0, DrawingText.transform.position.z - 0.00001f);
            TextAlignment BaseAlignment = DrawingText.GetComponent<GUIText>().alignment;
            TextAnchor BaseAnchor = DrawingText.GetComponent<GUIText>().anchor;
            Font BaseFont = DrawingText.GetComponent<GUIText>().font;

            bool BaseEnable = DrawingText.GetComponent<GUIText>().enabled;

            if (BorderObjects == null) {
                return;
            }

            // Each entry is cast to GameObject, so the list must hold only GameObjects, as
            // ApplyTextAndAttribute builds it.
            foreach (GameObject item in BorderObjects) {
                item.transform.localScale = Vector3.zero;
                item.GetComponent<GUIText>().text = BaseText;
                item.GetComponent<GUIText>().fontSize = BaseFontSize;

                // The font and the cleared material are assigned only when the main text has a
                // font; otherwise each outline keeps its own font and material.
                if (BaseFont != null) {
                    item.GetComponent<GUIText>().font = BaseFont;
                    item.GetComponent<GUIText>().material = null;
                }
                item.GetComponent<GUIText>().alignment = BaseAlignment;
                item.GetComponent<GUIText>().anchor = BaseAnchor;

                item.transform.position = BasePosition;

                item.GetComponent<GUIText>().enabled = BaseEnable;
            }
        }

        /// <summary>
        /// Turns a size string into a pixel font size for a box of BaseHeight. A value with '%'
        /// takes that percentage of BaseHeight less 10; for example "50%" with height 110 gives
        /// (110 - 10) * 50 / 100 = 50. A value containing '*', and a null or empty value, both give
        /// BaseHeight / 18. Anything else is parsed as a whole number. Convert.ToInt16 rounds to
        /// the nearest integer, so height 100 gives 5.56, rounded to 6; it throws OverflowException
        /// outside the short range.
        /// </summary>
        public static int GetFontSize(string sFontSize, float BaseHeight) {
            int FontSize = 0;

            if (!string.IsNullOrEmpty(sFontSize)) {
                if (sFontSize.IndexOf('%') != -1) {
                    sFontSize = sFontSize.Substring(0, sFontSize.IndexOf('%'));
                    int.TryParse(sFontSize, out FontSize);
                    FontSize = Convert.ToInt16((BaseHeight - 10) * FontSize / 100);

                } else if (sFontSize.IndexOf('*') != -1) {
                    FontSize = Convert.ToInt16(BaseHeight / 18);
                }
                else {
                    int.TryParse(sFontSize, out FontSize);
                }
            }
            else {
                FontSize = Convert.ToInt16(BaseHeight / 18);
            }

            // Unparsable, zero or negative sizes fall back to BaseHeight / 18. Only when that also
            // rounds to 0 or below, for heights of 9 or less, can the method return a non-positive
            // size.
            if (FontSize <= 0) {
                FontSize = Convert.ToInt16(BaseHeight / 18);
            }

            return FontSize;
        }

        /// <summary>
        /// Writes the parsed text onto SetText, then walks each tag in order. A "font" tag sets the
        /// typeface from Resources under "Fonts/", sets the size through GetFontSize, and sets the
        /// material color from a hex code or from r, g and b channel values. A "border" tag creates
        /// outline GameObjects around the text. Tag names other than these two are skipped.
        /// BorderObjects is always a new list, empty when no border width is given, and
        /// EditedSetText is SetText itself.
        /// </summary>
        public static void ApplyTextAndAttribute(TextAndAttribute textAndAttribute, GameObject SetText, GameObject DrawingInstance, ref string FontSize, out GameObject EditedSetText, out System.Collections.ArrayList BorderObjects) {
            var ResultColor = (Color)new Color32(0, 0, 0, 40);
            // The channel bytes r, g and b start at 225 and are shared by every tag in the loop. A
            // border r, g or b value therefore builds on channels already set by an earlier font
            // tag, and the reverse.
            byte Alpha = 225, r = Alpha, g = Alpha, b = Alpha;

            BorderObjects = new System.Collections.ArrayList();

            ///--DrawingText.text--///--Beg--///
            SetText.GetComponent<GUIText>().text = textAndAttribute.Text;
            ///--DrawingText.text--///--End--///

            ///--DrawingText.attribute--///--Beg--///
            for (int RootTagCounter = 0; RootTagCounter < textAndAttribute.Tags.Count; RootTagCounter++) {
                string TagRootName = textAndAttribute.Tags[RootTagCounter].TagName;

                if (TagRootName == "font") {
                    for (int TagPropertyCounter = 0; TagPropertyCounter < textAndAttribute.Tags[RootTagCounter].Key.Count; TagPropertyCounter++) {
                        string TagPropertyKey = textAndAttribute.Tags[RootTagCounter].Key[TagPropertyCounter];
                        string TagPropertyValue = textAndAttribute.Tags[RootTagCounter].Value[TagPropertyCounter];

                        // The value is a resource path under "Fonts/". When Resources.Load finds
                        // no matching asset it returns null, and that null is assigned as the
                        // font.
                        if (TagPropertyKey == "name" || TagPropertyKey == "face") {
                            Font f = (Font)Resources.Load("Fonts/" + TagPropertyValue);

                            SetText.GetComponent<GUIText>().font = f;
                        }

                        // The raw size string is written back to the caller's FontSize, while the
                        // applied pixel size is computed against the instance's inset height.
                        if (TagPropertyKey == "size") {
                            SetText.GetComponent<GUIText>().fontSize = DrawingAccessories.GetFontSize(TagPropertyValue, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
                            FontSize = TagPropertyValue;
                        }

                        else if (TagPropertyKey == "color") {
                            // GetColor returns Color.clear for "transparent" and for anything that
                            // is not a valid #RRGGBB code; both cases give white text here.
                            if (GetColor(TagPropertyValue) == Color.clear) {
                                SetText.GetComponent<GUIText>().material.color = Color.white;
                            }
                            else {
                                SetText.GetComponent<GUIText>().material.color = GetColor(TagPropertyValue);
                            }
                        }

                        else if (TagPropertyKey == "r") {
                            // Channel values are fractions from 0 to 1. Anything above 1 is
                            // clamped to 1, then scaled by 255 and truncated by the byte cast.
                            // Example: "0.5" gives 127.5, stored as 127, so with the other
                            // channels untouched the color is (127, 225, 225) at alpha 225. An
                            // unparsable value reads as 0.
                            float dbr = 0;
                            float.TryParse(TagPropertyValue, out dbr);
                            if (dbr > 1) {
                                dbr = 1;
                            }
                            dbr = 255 * dbr / 1;
                            r = (byte)dbr;
                            ResultColor = new Color32(r, g, b, 225);
                            SetText.GetComponent<GUIText>().material.color = ResultColor;
                        }
                        else if (TagPropertyKey == "g") {
                            float dbg = 0;
                            float.TryParse(TagPropertyValue, out dbg);
                            if (dbg > 1) {
                                dbg = 1;
                            }

                            dbg = 255 * dbg / 1;
                            g = (byte)dbg;
                            ResultColor = new Color32(r, g, b, 225);
                            SetText.GetComponent<GUIText>().material.color = ResultColor;
                        }
                        else if (TagPropertyKey == "b") {
                            float dbb = 0;
                            float.TryParse(TagPropertyValue, out dbb);
                            if (dbb > 1) {
                                dbb = 1;
                            }
                            dbb = 255 * dbb / 1;
                            b = (byte)dbb;
                            ResultColor = new Color32(r, g, b, 225);
                            SetText.GetComponent<GUIText>().material.color = ResultColor;
                        }
                    }
                }

                // Border attributes are applied in the order they appear, and outline colors are
                // fixed when the outlines are created. Color, r, g and b must therefore come
                // before width in the tag to affect its outlines. The color starts as black for
                // each border tag.
                if (TagRootName == "border") {
                    Color ResultBorderColor = Color.black;

                    for (int TagPropertyCounter = 0; TagPropertyCounter < textAndAttribute.Tags[RootTagCounter].Key.Count; TagPropertyCounter++) {
                        string SubTagPropertyKey = textAndAttribute.Tags[RootTagCounter].Key[TagPropertyCounter];
                        string SubTagPropertyValue = textAndAttribute.Tags[RootTagCounter].Value[TagPropertyCounter];

                        // Unlike the font branch, an invalid or "transparent" code is used as
                        // given, so the outlines become Color.clear.
                        if (SubTagPropertyKey == "color") {
                            ResultBorderColor = GetColor(SubTagPropertyValue);
                        }
                        else if (SubTagPropertyKey == "r") {
                            float dbr = 0;
                            float.TryParse(SubTagPropertyValue, out dbr);
                            // Mathf.Min clamps to 1 here, with the same 0 to 255 scaling and
                            // truncation as the font channels.
                            dbr = 255 * Mathf.Min(dbr, 1) / 1;
                            r = (byte)dbr;
                            ResultBorderColor = new Color32(r, g, b, 225);
                        }
                        else if (SubTagPropertyKey == "g") {
                            float dbg = 0;
                            float.TryParse(SubTagPropertyValue, out dbg);
                            dbg = 255 * Mathf.Min(dbg, 1) / 1;
                            g = (byte)dbg;
                            ResultBorderColor = new Color32(r, g, b, 225);
                        }
                        else if (SubTagPropertyKey == "b") {
                            float dbb = 0;
                            float.TryParse(SubTagPropertyValue, out dbb);
                            dbb = 255 * Mathf.Min(dbb, 1) / 1;
                            b = (byte)dbb;
                            ResultBorderColor = new Color32(r, g, b, 225);
                        }

                        else if (SubTagPropertyKey == "width") {
                            // A missing or unparsable width becomes 1; zero or a negative number
                            // creates no outlines.
                            int BorderWidth = 0;

                            if (!int.TryParse(SubTagPropertyValue, out BorderWidth)) {
                                BorderWidth = 1;
                            }

                            // Outline offsets are measured from the main text's pixel offset as it
                            // stands when this width attribute is read.
                            float _BaseX = SetText.GetComponent<GUIText>().pixelOffset.x;
                            float _BaseY = SetText.GetComponent<GUIText>().pixelOffset.y;

                            // Each pass builds ring Border + 1. The ring holds four outlines one
                            // ring step out along the axes, plus, for each smaller step j, eight
                            // outlines at (±ring, ±j) and (±j, ±ring); the diagonal corners are
                            // left out. Ring k therefore adds 4 + 8 * (k - 1) objects, and width W
                            // adds 4 * W * W in total. Example: width 2 makes 4 objects for ring 1
                            // and 12 for ring 2, 16 in all.
                            for (int Border = 0; Border < BorderWidth; Border++) {
                                GameObject OutlineObjA = new GameObject(SetText.name + ":outline");
                                OutlineObjA.AddComponent<GUIText>();
                                OutlineObjA.GetComponent<GUIText>().color = ResultBorderColor;
                                GameObject OutlineObjB = new GameObject(SetText.name + ":outline");
                                OutlineObjB.AddComponent<GUIText>();
                                OutlineObjB.GetComponent<GUIText>().color = ResultBorderColor;
                                GameObject OutlineObjC = new GameObject(SetText.name + ":outline");
                                OutlineObjC.AddComponent<GUIText>();
                                OutlineObjC.GetComponent<GUIText>().color = ResultBorderColor;
                                GameObject OutlineObjD = new GameObject(SetText.name + ":outline");
                                OutlineObjD.AddComponent<GUIText>();
                                OutlineObjD.GetComponent<GUIText>().color = ResultBorderColor;

                                int LocationBorder = Border + 1;

                                OutlineObjA.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX + LocationBorder, _BaseY);
                                OutlineObjB.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX, _BaseY + LocationBorder);
                                OutlineObjC.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX - LocationBorder, _BaseY);
                                OutlineObjD.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX, _BaseY - LocationBorder);

                                // DontSave keeps the outlines out of saved scenes, and under
                                // Unity's HideFlags rules such objects are not cleaned up
                                // automatically. BorderObjects is what the caller receives for
                                // destroying them.
                                OutlineObjA.hideFlags = HideFlags.DontSave;
                                OutlineObjB.hideFlags = HideFlags.DontSave;
                                OutlineObjC.hideFlags = HideFlags.DontSave;
                                OutlineObjD.hideFlags = HideFlags.DontSave;

                                BorderObjects.Add(OutlineObjA);
                                BorderObjects.Add(OutlineObjB);
                                BorderObjects.Add(OutlineObjC);
                                BorderObjects.Add(OutlineObjD);

                                for (int BorderCounter = 0; BorderCounter < Border; BorderCounter++) {
                                    GameObject OutlineObj1 = new GameObject(SetText.name + ":outline");
                                    OutlineObj1.AddComponent<GUIText>();
                                    OutlineObj1.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj2 = new GameObject(SetText.name + ":outline");
                                    OutlineObj2.AddComponent<GUIText>();
                                    OutlineObj2.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj3 = new GameObject(SetText.name + ":outline");
                                    OutlineObj3.AddComponent<GUIText>();
                                    OutlineObj3.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj4 = new GameObject(SetText.name + ":outline");
                                    OutlineObj4.AddComponent<GUIText>();
                                    OutlineObj4.GetComponent<GUIText>().color = ResultBorderColor;

                                    GameObject OutlineObj5 = new GameObject(SetText.name + ":outline");
                                    OutlineObj5.AddComponent<GUIText>();
                                    OutlineObj5.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj6 = new GameObject(SetText.name + ":outline");
                                    OutlineObj6.AddComponent<GUIText>();
                                    OutlineObj6.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj7 = new GameObject(SetText.name + ":outline");
                                    OutlineObj7.AddComponent<GUIText>();
                                    OutlineObj7.GetComponent<GUIText>().color = ResultBorderColor;
                                    GameObject OutlineObj8 = new GameObject(SetText.name + ":outline");
                                    OutlineObj8.AddComponent<GUIText>();
                                    OutlineObj8.GetComponent<GUIText>().color = ResultBorderColor;

                                    // ExLocationBorder runs from 1 to LocationBorder - 1 and is
                                    // the sideways step along a side of the ring.
                                    int ExLocationBorder = BorderCounter + 1;

                                    OutlineObj1.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX - LocationBorder, _BaseY + ExLocationBorder);
                                    OutlineObj2.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX + ExLocationBorder, _BaseY - LocationBorder);
                                    OutlineObj3.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX + LocationBorder, _BaseY + ExLocationBorder);
                                    OutlineObj4.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX + ExLocationBorder, _BaseY + LocationBorder);

                                    OutlineObj5.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX - LocationBorder, _BaseY - ExLocationBorder);
                                    OutlineObj6.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX - ExLocationBorder, _BaseY - LocationBorder);
                                    OutlineObj7.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX + LocationBorder, _BaseY - ExLocationBorder);
                                    OutlineObj8.GetComponent<GUIText>().pixelOffset = new Vector2(_BaseX - ExLocationBorder, _BaseY + LocationBorder);

                                    OutlineObj1.hideFlags = HideFlags.DontSave;
                                    OutlineObj2.hideFlags = HideFlags.DontSave;
                                    OutlineObj3.hideFlags = HideFlags.DontSave;
                                    OutlineObj4.hideFlags = HideFlags.DontSave;
                                    OutlineObj5.hideFlags = HideFlags.DontSave;
                                    OutlineObj6.hideFlags = HideFlags.DontSave;
                                    OutlineObj7.hideFlags = HideFlags.DontSave;
                                    OutlineObj8.hideFlags = HideFlags.DontSave;

                                    BorderObjects.Add(OutlineObj1);
                                    BorderObjects.Add(OutlineObj2);
                                    BorderObjects.Add(OutlineObj3);
                                    BorderObjects.Add(OutlineObj4);
                                    BorderObjects.Add(OutlineObj5);
                                    BorderObjects.Add(OutlineObj6);
                                    BorderObjects.Add(OutlineObj7);
                                    BorderObjects.Add(OutlineObj8);
                                }
                            }
                        }
                    }
                }
            }
            ///--DrawingText.attribute--///--End--///

            EditedSetText = SetText;
        }

        /// <summary>
        /// Builds the same ring layout as the border width handling in ApplyTextAndAttribute: 4 *
        /// BorderWidth * BorderWidth outlines around BaseX and BaseY. It differs in setting the
        /// color through each GUIText's material rather than GUIText.color, and in returning a List
        /// rather than filling an ArrayList. Color.clear, which GetColor returns for transparent or
        /// invalid codes, is replaced with black. A BorderWidth of zero or less returns an empty
        /// list. The objects receive no text here.
        /// </summary>
        public static List<GameObject> CreateBorderObject(int BorderWidth, string BaseName, float BaseX, float BaseY, Color BorderColor) {
            List<GameObject> BorderObjects = new List<GameObject>();

            if (BorderColor == Color.clear) {
                BorderColor = Color.black;
            }


            for (int Border = 0; Border < BorderWidth; Border++) {
                GameObject OutlineObjA = new GameObject(BaseName + ":outline");
                OutlineObjA.AddComponent<GUIText>();
                OutlineObjA.GetComponent<GUIText>().material.color = BorderColor;
                GameObject OutlineObjB = new GameObject(BaseName + ":outline");
                OutlineObjB.AddComponent<GUIText>();
                OutlineObjB.GetComponent<GUIText>().material.color = BorderColor;
                GameObject OutlineObjC = new GameObject(BaseName + ":outline");
                OutlineObjC.AddComponent<GUIText>();
                OutlineObjC.GetComponent<GUIText>().material.color = BorderColor;
                GameObject OutlineObjD = new GameObject(BaseName + ":outline");
                OutlineObjD.AddComponent<GUIText>();
                OutlineObjD.GetComponent<GUIText>().material.color = BorderColor;

                int LocationBorder = Border + 1;

                OutlineObjA.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + LocationBorder, BaseY);
                OutlineObjB.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX, BaseY + LocationBorder);
                OutlineObjC.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - LocationBorder, BaseY);
                OutlineObjD.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX, BaseY - LocationBorder);

                BorderObjects.Add(OutlineObjA);
                BorderObjects.Add(OutlineObjB);
                BorderObjects.Add(OutlineObjC);
                BorderObjects.Add(OutlineObjD);

                OutlineObjA.hideFlags = HideFlags.DontSave;
                OutlineObjB.hideFlags = HideFlags.DontSave;
                OutlineObjC.hideFlags = HideFlags.DontSave;
                OutlineObjD.hideFlags = HideFlags.DontSave;

                // The inner loop adds the eight off-axis outlines of ring LocationBorder, skipping
                // the corners, as in ApplyTextAndAttribute.
                for (int BorderCounter = 0; BorderCounter < Border; BorderCounter++) {
                    GameObject OutlineObj1 = new GameObject(BaseName + ":outline");
                    OutlineObj1.AddComponent<GUIText>();
                    OutlineObj1.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj2 = new GameObject(BaseName + ":outline");
                    OutlineObj2.AddComponent<GUIText>();
                    OutlineObj2.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj3 = new GameObject(BaseName + ":outline");
                    OutlineObj3.AddComponent<GUIText>();
                    OutlineObj3.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj4 = new GameObject(BaseName + ":outline");
                    OutlineObj4.AddComponent<GUIText>();
                    OutlineObj4.GetComponent<GUIText>().material.color = BorderColor;

                    GameObject OutlineObj5 = new GameObject(BaseName + ":outline");
                    OutlineObj5.AddComponent<GUIText>();
                    OutlineObj5.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj6 = new GameObject(BaseName + ":outline");
                    OutlineObj6.AddComponent<GUIText>();
                    OutlineObj6.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj7 = new GameObject(BaseName + ":outline");
                    OutlineObj7.AddComponent<GUIText>();
                    OutlineObj7.GetComponent<GUIText>().material.color = BorderColor;
                    GameObject OutlineObj8 = new GameObject(BaseName + ":outline");
                    OutlineObj8.AddComponent<GUIText>();
                    OutlineObj8.GetComponent<GUIText>().material.color = BorderColor;

                    int ExLocationBorder = BorderCounter + 1;

                    OutlineObj1.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - LocationBorder, BaseY + ExLocationBorder);
                    OutlineObj2.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + ExLocationBorder, BaseY - LocationBorder);
                    OutlineObj3.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + LocationBorder, BaseY + ExLocationBorder);
                    OutlineObj4.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + ExLocationBorder, BaseY + LocationBorder);

                    OutlineObj5.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - LocationBorder, BaseY - ExLocationBorder);
                    OutlineObj6.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - ExLocationBorder, BaseY - LocationBorder);
                    OutlineObj7.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + LocationBorder, BaseY - ExLocationBorder);
                    OutlineObj8.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - ExLocationBorder, BaseY + LocationBorder);

                    BorderObjects.Add(OutlineObj1);
                    BorderObjects.Add(OutlineObj2);
                    BorderObjects.Add(OutlineObj3);
                    BorderObjects.Add(OutlineObj4);
                    BorderObjects.Add(OutlineObj5);
                    BorderObjects.Add(OutlineObj6);
                    BorderObjects.Add(OutlineObj7);
                    BorderObjects.Add(OutlineObj8);

                    OutlineObj1.hideFlags = HideFlags.DontSave;
                    OutlineObj2.hideFlags = HideFlags.DontSave;
                    OutlineObj3.hideFlags = HideFlags.DontSave;
                    OutlineObj4.hideFlags = HideFlags.DontSave;
                    OutlineObj5.hideFlags = HideFlags.DontSave;
                    OutlineObj6.hideFlags = HideFlags.DontSave;
                    OutlineObj7.hideFlags = HideFlags.DontSave;
                    OutlineObj8.hideFlags = HideFlags.DontSave;
                }
            }
            return BorderObjects;
        }

        /// <summary>
        /// Builds a color from three strings holding fractions from 0 to 1, one per channel, each
        /// scaled by 255 and truncated by the byte cast, with alpha 225. Example: "1", "0.5", "0"
        /// gives (255, 127, 0). float.Parse throws on null or unparsable input, and unlike the tag
        /// handlers the values are not clamped to 1. The loop visits each channel once in order, so
        /// the returned color comes from the third pass.
        /// </summary>
        private static Color GetColorForText(string R, string G, string B) {
            var ResultColor = (Color)new Color32(0, 0, 0, 40);
            byte Alpha = 225, r = Alpha, g = Alpha, b = Alpha;

            for (int forcount = 0; forcount < 3; forcount++) {
                if (forcount == 0) {
                    float dbr = float.Parse(R);
                    dbr = 255 * dbr / 1;
                    r = (byte)dbr;
                    ResultColor = new Color32(r, g, b, 225);
                }
                if (forcount == 1) {
                    float dbg = float.Parse(G);
                    dbg = 255 * dbg / 1;
                    g = (byte)dbg;
                    ResultColor = new Color32(r, g, b, 225);
                }
                if (forcount == 2) {
                    float dbb = float.Parse(B);
                    dbb = 255 * dbb / 1;
                    b = (byte)dbb;
                    ResultColor = new Color32(r, g, b, 225);
                }
            }
            return ResultColor;
        }

        /// <summary>
        /// Splits markup such as "&lt;font size='20'&gt;Hi&lt;/font&gt;" into the plain text and a
        /// list of tags with their key and value pairs. &lt;br&gt; becomes a newline first. Without
        /// a closing &lt;/font&gt; or &lt;/border&gt;, the whole string is returned as text with no
        /// tags. Otherwise the string is cut at every '&gt;', the first half of the pieces (rounded
        /// down) are read as opening tags, and the piece just after them supplies the text up to
        /// its first '&lt;'. Example: the string above gives "&lt;font size='20'", "Hi&lt;/font"
        /// and "", so one tag is read and the text is "Hi".
        /// </summary>
        private static TextAndAttribute GetTagKeyAndValue(string TextWithString) {
            int index = -1;

            TextAndAttribute Result = new TextAndAttribute();

            string[] BrStrings = new string[1];
            BrStrings[0] = @"<br>";

            // The count is one less than the number of non-empty pieces left after splitting on
            // <br>. A <br> at either end or next to another adds no piece, so fewer replacements
            // are made and some <br> markers stay in the text. Example: "a<br>b<br>c" gives three
            // pieces and two replacements.
            int BrCounter = TextWithString.Split(BrStrings, StringSplitOptions.RemoveEmptyEntries).Length - 1;

            if (BrCounter > 0) {
                for (int Bi = 0; Bi < BrCounter; Bi++) {
                    if ((index = TextWithString.IndexOf("<br>")) != -1) {
                        TextWithString = TextWithString.Remove(index, 4);
                        TextWithString = TextWithString.Insert(index, "\n");

                        // Each pass also removes the first </br> in the text, if there is one, so
                        // paired closing tags disappear as well.
                        if ((index = TextWithString.IndexOf("</br>")) != -1) {
                            TextWithString = TextWithString.Remove(index, 5);
                        }
                    }
                }
            }

            bool IsFontAttribute = false, IsBorderAttribute = false;

            if ((index = TextWithString.IndexOf("</font>")) != -1) {
                IsFontAttribute = true;
            }
            if ((index = TextWithString.IndexOf("</border>")) != -1) {
                IsBorderAttribute = true;
            }

            if (!IsBorderAttribute && !IsFontAttribute) {
                Result.Text = TextWithString;
                return Result;
            }

            string[] Targ = new string[2];
            Targ[0] = "font";
            Targ[1] = "border";

            string[] StepOne = TextWithString.Split('>');
            // Every opening tag is expected to have a closing tag, making the '>' count about
            // twice the tag count. Nested tags work: "<font size='20'><border
            // width='1'>Hi</border></font>" gives five pieces, two opening tags, and the text from
            // the third piece.
            int StepOneCount = (StepOne.Length - 1) / 2;
            string PropertyValue = string.Empty;

            for (int i = 0; i < StepOneCount; i++) {
                Tag tag = new Tag();
                string DBufferString = string.Empty;
                string TagRootName = string.Empty;

                StepOne[i] = StepOne[i].Trim();
                // Whichever of "font" or "border" is found first, searching anywhere in the piece,
                // wins. Index is left at -1 only when neither word appears, and such a piece is
                // skipped.
                for (int Check = 0; Check < Targ.Length; Check++) {
                    if ((index = StepOne[i].IndexOf(Targ[Check])) != -1) {
                        break;
                    }
                }
                if (index == -1) {
                    continue;
                }

                DBufferString = StepOne[i].Substring(index).Trim();

                // The tag name runs from the matched word to the first space; the remainder after
                // that space holds the attributes, or nothing when the tag has none.
                if ((index = DBufferString.IndexOf(' ')) > -1) {
                    TagRootName = DBufferString.Substring(0, index).Trim();
                } else {
                    TagRootName = DBufferString.Trim();
                }

                tag.TagName = TagRootName;

                if ((index = DBufferString.IndexOf(' ')) > -1) {
                    DBufferString = DBufferString.Substring(index).Trim();
                } else {
                    DBufferString = string.Empty;
                }
                // One attribute is read per '=' in the remainder. The key is the trimmed text
                // before the '=', and the value is the text between the next pair of single
                // quotes; the buffer then moves past the closing quote. Only single quotes delimit
                // values.
                int propertyCount = DBufferString.Split('=').Length - 1;
                int propertyCounter = 0;
                while (propertyCounter < propertyCount) {
                    string SubKey = string.Empty;
                    if ((index = DBufferString.IndexOf('=')) > -1) {
                        SubKey = DBufferString.Substring(0, index).Trim();
                    } else {
                        SubKey = string.Empty;
                    }
                    tag.Key.Add(SubKey);

                    string strDBufferSubValue = DBufferString.Substring(DBufferString.IndexOf('\'') + 1).Trim();
                    // PropertyValue is declared outside both loops, so when no closing quote is
                    // found, the value from the previous attribute, or from the previous tag, is
                    // added again.
                    if ((index = strDBufferSubValue.IndexOf('\'')) > -1) {
                        PropertyValue = strDBufferSubValue.Substring(0, index).Trim();
                    }

                    // An empty color value becomes "#FFFFFF", white.
                    if (string.IsNullOrEmpty(PropertyValue) && SubKey == "color") {
                        PropertyValue = "#FFFFFF";
                    }
                    tag.Value.Add(PropertyValue);

                    DBufferString = strDBufferSubValue.Substring(strDBufferSubValue.IndexOf('\'') + 1).Trim();

                    // The tag is added to Result only once its attribute text is used up, so a tag
                    // with no attributes, where propertyCount is 0, is never added.
                    if (string.IsNullOrEmpty(DBufferString)) {
                        Result.Tags.Add(tag);
                    }
                    propertyCounter++;
                }

                // Result.Text is set again on every pass from the same piece, the one after the
                // opening tags, cut at its first '<'.
                string _BufferString = StepOne[StepOneCount].Trim();

                if (_BufferString.IndexOf('<') == -1) {
                    Result.Text = _BufferString.Trim();
                } else {
                    Result.Text = _BufferString.Substring(0, _BufferString.IndexOf('<')).Trim();
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns an opaque color for a "#RRGGBB" code, with each pair parsed as hex in either
        /// letter case; for example "#FF8000" gives (255, 128, 0, 255). "transparent", any other
        /// length or leading character, and a code with non-hex digits all return Color.clear,
        /// which the callers here treat as no usable color. A null argument throws when its Length
        /// is read.
        /// </summary>
        public static Color GetColor(string Color) {
            var ResultColor = (UnityEngine.Color)new Color32(0, 0, 0, 40);

            if (Color == "transparent") {
                ResultColor = UnityEngine.Color.clear;
            } else if (Color.Length == 7 && Color[0] == '#') {
                string r = Color.Substring(1, 2);
                string g = Color.Substring(3, 2);
                string b = Color.Substring(5, 2);

                try {
                    byte BaseR = System.Convert.ToByte(r, 16);
                    byte BaseG = System.Convert.ToByte(g, 16);
                    byte BaseB = System.Convert.ToByte(b, 16);
                    ResultColor = new Color32(BaseR, BaseG, BaseB, 255);
                }
                catch (FormatException e) {
                    TError.Log(string.Format(" Color Error : \r\n{0}", e.Message));
                    return UnityEngine.Color.clear;
                }
            } else {
                return UnityEngine.Color.clear;
            }

            return ResultColor;
        }

        /// <summary>
        /// Sets the alpha of the color from GetColor using a percentage string. "50%" on "#000000"
        /// gives black at alpha 0.5. A bare "%" means 100, a Halftone without '%' gives alpha 1,
        /// and an unparsable number before '%' gives alpha 0. For "transparent" the alpha step is
        /// skipped and Color.clear is returned. For an invalid code, Halftone is forced to "1%", so
        /// GetColor's Color.clear gets alpha 0.01. In other cases Halftone must not be null.
        /// </summary>
        public static void GetColorWithTone(string BaseColor, string Halftone, out Color ColorWithTone) {
            ColorWithTone = Color.clear;
            ColorWithTone = GetColor(BaseColor);

            if (ColorWithTone == Color.clear) {
                Halftone = "1%";
            }
            if (BaseColor != "transparent") {
                int index;

                if ((index = Halftone.IndexOf('%')) != -1) {
                    float PercentNumber = 1;

                    Halftone = Halftone.Substring(0, index);

                    if (string.IsNullOrEmpty(Halftone)) {
                        Halftone = "100";
                    }

                    float.TryParse(Halftone, out PercentNumber);

                    ColorWithTone.a = 1 * PercentNumber / 100;

                }
                else {
                    ColorWithTone.a = 1;
                }

            }
        }

        /// <summary>
        /// Places a point relative to the centre of the parent rectangle that starts at BaseX,
        /// BaseY. X and Y are percentages of the parent's width and height, with or without '%'.
        /// The offset is BaseWidth * |X| / 100, added to the centre, or subtracted when the string
        /// contains a '-' anywhere. Example: BaseX 100, BaseWidth 200 and X "25%" give centre 200
        /// plus 50, which is 250; "-25%" gives 150. Zero and unparsable values give the centre.
        /// </summary>
        public static void GetXYPositionOnParent(string X, string Y, float BaseX, float BaseY, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY) {
            ResultX = 0;
            ResultY = 0;

            float floatX, floatY;
            float _CenterX = BaseX + BaseWidth / 2;
            float _CenterY = BaseY + BaseHeight / 2;
            int percentindexX = X.IndexOf('%');
            int percentindexY = Y.IndexOf('%');

            if (percentindexX != -1) {
                if (float.TryParse(X.Substring(0, percentindexX), out floatX)) {
                    if (floatX == 0) {
                        ResultX = _CenterX;
                    }
                    else {
                        // The sign is dropped here and restored by the '-' test below.
                        floatX = Mathf.Abs(floatX);
                        ResultX = BaseWidth * floatX / 100;

                        if (X.IndexOf('-') == -1) {
                            ResultX = _CenterX + ResultX;
                        }
                        else {
                            ResultX = _CenterX - ResultX;
                        }
                    }
                }
                else {
                    ResultX = _CenterX;
                }
            }
            else if (float.TryParse(X, out floatX)) {
                if (floatX == 0) {
                    ResultX = _CenterX;
                } else {
                    floatX = Mathf.Abs(floatX);
                    ResultX = BaseWidth * floatX / 100;
                    if (X.IndexOf('-') == -1) {
                        ResultX = _CenterX + ResultX;
                    }
                    else {
                        ResultX = _CenterX - ResultX;
                    }
                }
            }
            else {
                ResultX = _CenterX;
            }

            // Y follows the same rules, measured against BaseY and BaseHeight.
            if (percentindexY != -1) {
                if (float.TryParse(Y.Substring(0, percentindexY), out floatY)) {
                    if (floatY == 0) {
                        ResultY = _CenterY;
                    }
                    else {
                        floatY = Mathf.Abs(floatY);
                        ResultY = BaseHeight * floatY / 100;

                        if (Y.IndexOf('-') == -1) {
                            ResultY = _CenterY + ResultY;
                        }
                        else {
                            ResultY = _CenterY - ResultY;
                        }
                    }
                }
                else {
                    ResultY = _CenterY;
                }
            }
            else if (float.TryParse(Y, out floatY)) {
                if (floatY == 0) {
                    ResultY = _CenterY;
                } else {
                    floatY = Mathf.Abs(floatY);
                    ResultY = BaseHeight * floatY / 100;
                    if (Y.IndexOf('-') == -1) {
                        ResultY = _CenterY + ResultY;
                    }
                    else {
                        ResultY = _CenterY - ResultY;
                    }
                }
            }
            else {
                ResultY = _CenterY;
            }
        }

        /// <summary>
        /// Follows the same rules as GetXYPositionOnParent, but against a base area starting at 0.
        /// The offset is written as half the size times |value| / 50, which equals size * |value| /
        /// 100. Example: BaseWidth 800 and X "50%" give 400 + 400 = 800, the right edge, while
        /// "-50%" gives 0. So ±50 reaches the edges and larger values go past them.
        /// </summary>
        public static void GetXYPosition(string X, string Y, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY) {
            ResultX = 0;
            ResultY = 0;

            float floatX, floatY;
            float _CenterX = BaseWidth / 2;
            float _CenterY = BaseHeight / 2;
            int percentindexX = X.IndexOf('%');
            int percentindexY = Y.IndexOf('%');

            if (percentindexX != -1) {
                if (float.TryParse(X.Substring(0, percentindexX), out floatX)) {
                    if (floatX == 0) {
                        ResultX = BaseWidth / 2;
                    } else {
                        floatX = Mathf.Abs(floatX);
                        ResultX = _CenterX * floatX / 50;
                        if (X.IndexOf('-') == -1) {
                            ResultX = _CenterX + ResultX;
                        }
                        else {
                            ResultX = _CenterX - ResultX;
                        }

                    }
                }
                else {
                    ResultX = _CenterX;
                }
            }
            else if (float.TryParse(X, out floatX)) {
                if (floatX == 0) {
                    ResultX = BaseWidth / 2;
                }
                else {
                    floatX = Mathf.Abs(floatX);
                    ResultX = _CenterX * floatX / 50;
                    if (X.IndexOf('-') == -1) {
                        ResultX = _CenterX + ResultX;
                    }
                    else {
                        ResultX = _CenterX - ResultX;
                    }
                }
            }
            else {
                ResultX = _CenterX;
            }

            if (percentindexY != -1) {
                if (float.TryParse(Y.Substring(0, percentindexY), out floatY)) {
                    if (floatY == 0) {
                        ResultY = BaseHeight / 2;
                    }
                    else {
                        floatY = Mathf.Abs(floatY);
                        ResultY = _CenterY * floatY / 50;
                        if (Y.IndexOf('-') == -1) {
                            ResultY = _CenterY + ResultY;
                        }
                        else {
                            ResultY = _CenterY - ResultY;
                        }
                    }
                }
                else {
                    ResultY = _CenterY;
                }
            }
            else if (float.TryParse(Y, out floatY)) {
                if (floatY == 0) {
                    ResultY = BaseHeight / 2;
                }
                else {
                    floatY = Mathf.Abs(floatY);
                    ResultY = _CenterY * floatY / 50;
                    if (Y.IndexOf('-') == -1) {
                        ResultY = _CenterY + ResultY;
                    }
                    else {
                        ResultY = _CenterY - ResultY;
                    }
                }
            }
            else {
                ResultY = _CenterY;
            }
        }

        /// <summary>
        /// Out-parameter form of GetColor. It starts from (0, 0, 0, 0), which equals Color.clear,
        /// and replaces that only for a valid "#RRGGBB" code. "transparent", other formats and
        /// non-hex digits leave the starting value; non-hex digits are also passed to TError.Log.
        /// </summary>
        public static void GetColor(string ColorCode, out Color ResultColor) {
            ResultColor = new UnityEngine.Color32(0, 0, 0, 0);

            if (ColorCode == "transparent") {
                return;
            } else if (ColorCode.Length == 7 && ColorCode[0] == '#') {
                string r = ColorCode.Substring(1, 2);
                string g = ColorCode.Substring(3, 2);
                string b = ColorCode.Substring(5, 2);

                try {
                    byte BaseR = System.Convert.ToByte(r, 16);
                    byte BaseG = System.Convert.ToByte(g, 16);
                    byte BaseB = System.Convert.ToByte(b, 16);
                    ResultColor = new Color32(BaseR, BaseG, BaseB, 255);
                }
                catch (FormatException e) {
                    TError.Log(string.Format(" Color Error : \r\n{0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Treats X, Y as the centre of a Width by Height box and first computes the box's
        /// lower-left corner. It then shifts that corner so the given point becomes the named edge
        /// or corner instead. Example: X 400 and Width 100 give 350 for the centred box. "right"
        /// gives 300, so the box ends at 400; "left" gives 400, so the box starts there. "top" puts
        /// the box below Y and "bottom" puts it above Y. Unknown modes keep the centred corner.
        /// </summary>
        public static void GetRefmode(float X, float Y, float Width, float Height, string Refmode, out float ResultX, out float ResultY) {
            ResultX = X;
            ResultY = Y;

            ResultX = ResultX - Width / 2;
            ResultY = ResultY - Height / 2;

            if (Refmode == "right") {
                ResultX = ResultX - Width / 2;
            }
            if (Refmode == "left") {
                ResultX = ResultX + Width / 2;
            }
            if (Refmode == "top") {
                ResultY = ResultY - Height / 2;
            }
            if (Refmode == "bottom") {
                ResultY = ResultY + Height / 2;
            }

            if (Refmode == "topleft") {
                ResultY = ResultY - Height / 2;
                ResultX = ResultX + Width / 2;
            }
            if (Refmode == "topright") {
                ResultY = ResultY - Height / 2;
                ResultX = ResultX - Width / 2;
            }
            if (Refmode == "bottomleft") {
                ResultY = ResultY + Height / 2;
                ResultX = ResultX + Width / 2;
            }
            if (Refmode == "bottomright") {
                ResultY = ResultY + Height / 2;
                ResultX = ResultX - Width / 2;
            }
        }

        /// <summary>
        /// With "fit", scales the texture's own width-to-height ratio into the area, so the result
        /// touches two opposite edges and stays inside. Example: a 400 by 300 area (ratio 1.33) and
        /// a 200 by 100 texture (ratio 2) give 400 by 200; a 100 by 200 texture (ratio 0.5) gives
        /// 150 by 300. "free" and any other value return the area unchanged. ActualTexture is read
        /// only for "fit" and must be non-null in that case.
        /// </summary>
        public static void GetAspect(string Aspect, float ImageAreaWidth, float ImageAreaHeight, Texture ActualTexture, out float ResultWidth, out float ResultHeight) {
            ResultWidth = ImageAreaWidth;
            ResultHeight = ImageAreaHeight;

            if (Aspect == "free") {
                ResultWidth = ImageAreaWidth;
                ResultHeight = ImageAreaHeight;
            }

            if (Aspect == "fit") {
                float ImageAreaRatio = ImageAreaWidth / ImageAreaHeight;
                float ActualRatio = (float)ActualTexture.width / (float)ActualTexture.height;

                if (ActualRatio <= ImageAreaRatio) {
                    ResultHeight = ImageAreaHeight;
                    ResultWidth = ImageAreaHeight * ActualRatio;
                }
                else {
                    ResultWidth = ImageAreaWidth;
                    ResultHeight = ResultWidth / ActualRatio;
                }
            }
        }

        /// <summary>
        /// Moves a plane of PlaneWidth by PlaneHeight flush against an edge or corner of the parent
        /// rectangle, with y growing upward, so "top" sets y to ParentY + ParentHeight -
        /// PlaneHeight. An edge keyword changes one axis and keeps the other from PlaneX or PlaneY;
        /// a corner keyword changes both. Example: ParentX 100, ParentWidth 300 and PlaneWidth 50
        /// with "right" give x 350. Unknown values return PlaneX and PlaneY.
        /// </summary>
        public static void GetImageAlignOnParent(string Align, float PlaneX, float PlaneY, float PlaneWidth, float PlaneHeight, float ParentWidth, float ParentHeight, float ParentX, float ParentY, out float ResultX, out float ResultY) {
            ResultX = PlaneX;
            ResultY = PlaneY;

            if (Align == "right") {
                ResultX = ParentX + ParentWidth - PlaneWidth;
            }
            if (Align == "left") {
                ResultX = ParentX;
            }
            if (Align == "top") {
                ResultY = ParentY + ParentHeight - PlaneHeight;
            }

            if (Align == "topright") {
                ResultY = ParentY + ParentHeight - PlaneHeight;
                ResultX = ParentX + ParentWidth - PlaneWidth;
            }
            if (Align == "topleft") {
                ResultY = ParentY + ParentHeight - PlaneHeight;
                ResultX = ParentX;
            }
            if (Align == "bottom") {
                ResultY = ParentY;
            }

            if (Align == "bottomright") {
                ResultY = ParentY;
                ResultX = ParentX + ParentWidth - PlaneWidth;
            }
            if (Align == "bottomleft") {
                ResultY = ParentY;
                ResultX = ParentX;
            }
        }

        /// <summary>
        /// Uses the same edge and corner rules as GetImageAlignOnParent, with the base area's
        /// lower-left corner at 0, 0.
        /// </summary>
        public static void GetImageAlign(string Align, float PlaneX, float PlaneY, float PlaneWidth, float PlaneHeight, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY) {
            ResultX = PlaneX;
            ResultY = PlaneY;

            if (Align == "right") {
                ResultX = BaseWidth - PlaneWidth;
            }
            if (Align == "left") {
                ResultX = 0;
            }
            if (Align == "top") {
                ResultY = BaseHeight - PlaneHeight;
            }

            if (Align == "topright") {
                ResultY = BaseHeight - PlaneHeight;
                ResultX = BaseWidth - PlaneWidth;
            }
            if (Align == "topleft") {
                ResultY = BaseHeight - PlaneHeight;
                ResultX = 0;
            }
            if (Align == "bottom") {
                ResultY = 0;
            }

            if (Align == "bottomright") {
                ResultY = 0;
                ResultX = BaseWidth - PlaneWidth;
            }
            if (Align == "bottomleft") {
                ResultY = 0;
                ResultX = 0;
            }
        }

        /// <summary>
        /// Picks both a point on the base rectangle and the TextAnchor that pins text to it, so the
        /// text extends inward from that edge or corner. The default is the centre with
        /// MiddleCenter. "right" moves x to BaseX + BaseWidth with MiddleRight, and "top" moves y
        /// to BaseY + BaseHeight with UpperCenter, since y grows upward. Example: BaseX 10 and
        /// BaseWidth 100 with "right" give x 110. Unknown values keep the centre.
        /// </summary>
        public static void GetAlign(string Align, float BaseX, float BaseY, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY, out TextAnchor textAnchor) {
            ResultX = 0;
            ResultY = 0;
            textAnchor = TextAnchor.MiddleCenter;

            ResultX = BaseX + BaseWidth / 2;
            ResultY = BaseY + BaseHeight / 2;

            if (Align == "right") {
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.MiddleRight;
            }
            if (Align == "left") {
                ResultX = BaseX;
                textAnchor = TextAnchor.MiddleLeft;
            }
            if (Align == "top") {
                ResultY = BaseY + BaseHeight;
                textAnchor = TextAnchor.UpperCenter;
            }

            if (Align == "topright") {
                ResultY = BaseY + BaseHeight;
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.UpperRight;
            }
            if (Align == "topleft") {
                ResultY = BaseY + BaseHeight;
                ResultX = BaseX;
                textAnchor = TextAnchor.UpperLeft;
            }
            if (Align == "bottom") {
                ResultY = BaseY;
                textAnchor = TextAnchor.LowerCenter;
            }

            if (Align == "bottomright") {
                ResultY = BaseY;
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.LowerRight;
            }
            if (Align == "bottomleft") {
                ResultY = BaseY;
                ResultX = BaseX;
                textAnchor = TextAnchor.LowerLeft;
            }
        }
    }
}
