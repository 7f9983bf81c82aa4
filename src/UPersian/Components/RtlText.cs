/*
 * A UI Text whose text getter returns the stored string laid out for display. It runs the text
 * generator at the rect's size and cuts the string at each generated line start. It then trims
 * each line and ends it with a newline before passing the whole result through RtlFix. BaseText
 * returns the stored string unchanged, and the setter stores the value as given.
 */
using UnityEngine;
using UnityEngine.UI;
using UPersian.Utils;
using System.Collections.Generic;

namespace UPersian.Components {
    [AddComponentMenu("UI/RtlText")]
    public class RtlText : Text {
        public string BaseText {
            get {
                return base.text;
            }
        }

        public override string text {
            get {
                string result = base.text;
                cachedTextGenerator.Populate(result, GetGenerationSettings(rectTransform.rect.size));

                // If the generator's lines are not a List, the getter returns null.
                List<UILineInfo> lines = (cachedTextGenerator.lines as List<UILineInfo>);
                if (lines == null) {
                    return null;
                }
                
                string resultText = string.Empty;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (i < lines.Count - 1)
                    {
                        int start = lines[i].startCharIdx;
                        // For lines starting at 0 and 12, this takes characters 0 to 11, trims
                        // their trailing newlines and adds one back, so each wrapped line ends
                        // with exactly one.
                        int length = lines[i + 1].startCharIdx - lines[i].startCharIdx;
                        resultText += result.Substring(start, length).TrimEnd(LineEnding) + LineEnding;
                    }
                    else
                    {
                        // The last line takes the rest of the string with no newline added.
                        resultText += result.Substring(lines[i].startCharIdx);
                    }
                }
                
                return resultText.RtlFix();
            }
            set {
                base.text = value;
            }
        }

        protected char LineEnding = '\n';
    }
}
