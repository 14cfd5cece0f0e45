/*
 * Wraps TextMesh text to a width by inserting newlines between words, shrinks character size until
 * the wrapped text fits a line budget, and estimates reading time. WordSplit produces the tokens
 * and WrapTextMeshEx joins them while measuring each candidate line. CanBreakLine vetoes breaks
 * under the language rules picked by g_LineBreakRules, and WrapCharSize repeats the wrap at
 * smaller sizes. The two static fields are shared settings read by every caller, so they need
 * setting before wrapping or timing. Wrapping overwrites mesh.text in place.
 */
using UnityEngine;

public class TextWrapper {

    public enum LineBreakRules {
        WESTERN_RULES,
        CHINESE_TRADITIONAL_RULES,
        CHINESE_SIMPLIFIED_RULES,
        JAPANESE_RULES,
        COUNT
    }

    /// <summary>
    /// Chooses which pair of character lists CanBreakLine checks; WESTERN_RULES and COUNT allow
    /// every break.
    /// </summary>
    public static LineBreakRules g_LineBreakRules = LineBreakRules.WESTERN_RULES;
    /// <summary>
    /// When true, WordSplit makes each Chinese or Japanese character its own token, so wrapping can
    /// break between them and ComputeReadTime counts them at a shorter per-token time.
    /// </summary>
    public static bool g_CheckCJ = false;

    /// <summary>
    /// Each start list is matched against the first character of the word that would begin the next
    /// line, and each end list against the last character of the line being closed; a match in
    /// either forbids the break.
    /// </summary>
    private static string simplifiedChineseLineStartDisallowed = "!%),.:;>?]}¢¨°·ˇˉ―‖’”„‟†‡›℃∶、。〃〆〈《「『〕〗〞︵︹︽︿﹃﹘﹚﹜！＂％＇），．：；？］｀｜｝～";
    private static string simplifiedChineseLineEndDisallowed = "$(*,£¥·‘“〈《「『【〔〖〝﹗﹙﹛＄（．［｛￡￥";

    private static string traditionalChineseLineStartDisallowed = "!),.:;?]}¢·–— ’”•‥„‧ †╴ 、。〆〈《「『〕〞︰︱︲︳︵︷︹︻︽︿﹁﹃﹏﹐﹑﹒﹓﹔﹕﹖﹘﹚﹜！），．：；？］｜｝､";
    private static string traditionalChineseLineEndDisallowed = "([{£¥‘“‵々〇〉》」〔〝︴︶︸︺︼︾﹀﹂﹗﹙﹛（｛";

    private static string japaneseLineStartDisallowed = ")]｝〕〉》」』】〙〗〟’”｠»ヽヾーァィゥェォッャュョヮヵヶぁぃぅぇぉっゃゅょゎゕゖㇰㇱㇲㇳㇴㇵㇶㇷㇸㇹㇺㇻㇼㇽㇾㇿ々〻‐゠–〜 ?!‼⁇⁈⁉・、:;,。.";
    private static string japaneseLineEndDisallowed = "([｛〔〈《「『【〘〖〝‘“｟«";

    // Compute Text size
    public static float ComputeTextSize(TextMesh mesh) {
        GUIStyle style = new GUIStyle();
        style.font = mesh.font;
        style.fontSize = mesh.fontSize;
        style.fontStyle = mesh.fontStyle;
        // Returns the full rendered width, twice the half-extent of the renderer bounds, so it
        // reflects the text the mesh currently shows; the style built above does not enter the
        // result.
        return 2.0f * mesh.renderer.bounds.extents.x;
    }

    /// <summary>
    /// Counts only '\n', so "a\r\nb" gives 1; wrapping adds its own breaks on top of this count.
    /// </summary>
    public static int GetNewLineCount(string text) {
        int newLineCount = 0;
        for (var i = 0; i < text.Length; i++) {
            if (text[i] == '\n') {
                newLineCount++;
            }
        }
        return newLineCount;
    }

    /// <summary>
    /// True if any character is a digit, not only if all are: "a1" and "100" give true, "" gives
    /// false.
    /// </summary>
    public static bool IsNumeric(string word) {
        for (var i = 0; i < word.Length; i++) {
            if (word[i] >= '0' && word[i] <= '9') {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Splits on single spaces, then glues each word containing a digit onto the nearest earlier
    /// digit-free word: "a 100 b" gives ["a 100", "b"] and "a 1 2" gives ["a 1 2"]. A digit word
    /// with no earlier digit-free word, as in "5 apples", stays its own entry.
    /// </summary>
    public static string[] SmartSplit(string text) {
        string[] words = text.Split(' ');

        // Fix up strings like "a 100"   
        var validIndicies = new int[words.Length];
        int validCount = 0;
        var lastWord = -1;
        var fixedUp = false;
        for (var i = 0; i < words.Length; i++) {
            var isNumeric = IsNumeric(words[i]);
            // lastWord moves only on digit-free words, so several numbers in a row all join the
            // same word; merged words are left out of validIndicies.
            if (isNumeric && lastWord >= 0) {
                fixedUp = true;
                words[lastWord] += " " + words[i];
            } else {
                if (!isNumeric) {
                    lastWord = i;
                }
                validIndicies[validCount] = i;
                validCount++;
            }
        }
        // Without any merge the split array is returned as is, with no copy.
        if (validCount > 0 && fixedUp) {
            var fixedWords = new string[validCount];
            for (var i = 0; i < fixedWords.Length; i++) {
                fixedWords[i] = words[validIndicies[i]];
            }
            return fixedWords;
        }
        return words;
    }

    public static float ComputeSize(TextMesh mesh) {
        GUIStyle style = new GUIStyle();
        style.font = mesh.font;
        style.fontSize = mesh.fontSize;
        style.fontStyle = mesh.fontStyle;

        // Return the widest line
        string[] words = mesh.text.Split('\n');
        // Starting at float.MinValue lets the first line always win; Split gives at least one
        // entry, so empty text yields the width of an empty string.
        float textWidth = float.MinValue;
        for (var i = 0; i < words.Length; i++) {
            // GUI width scaled by 0.1 × characterSize × 1.25: a line measuring 200 at
            // characterSize 2 gives 200 × 0.1 × 2 × 1.25 = 50.
            textWidth = Mathf.Max(textWidth, style.CalcSize(new GUIContent(words[i])).x * .1f * mesh.characterSize * 1.25f);
        }
        return textWidth;
    }

    public static int WrapTextMeshEx(TextMesh mesh, float lineLength) {
        return WrapTextMeshEx(mesh, lineLength, true);
    }

    /// <summary>
    /// In CJ mode spaces end a word and are dropped, and each CJ character becomes a one-character
    /// token: "ab X c" with X a CJ character gives ["ab", "X", "c"], with no empty tokens for
    /// repeated spaces. Otherwise a plain Split keeps empty strings between double spaces, which
    /// WrapTextMeshEx skips.
    /// </summary>
    public static string[] WordSplit(string wordsIn, bool checkCJ) {
        if (checkCJ) {
            System.Collections.Generic.List<string> outlist = new System.Collections.Generic.List<string>();
            string word = string.Empty;
            for (var i = 0; i < wordsIn.Length; i++) {
                char c = wordsIn[i];
                if (IsSeparator(c)) {
                    bool ignore = (c == ' ');

                    if (word != string.Empty) {
                        outlist.Add(word);
                        word = string.Empty;
                    }

                    if (!ignore) {
                        string t = string.Empty + c;
                        outlist.Add(t);
                    }
                } else {
                    word += c;
                }
            }

            if (word != string.Empty) {
                outlist.Add(word);
            }

            return outlist.ToArray();
        }
        
        return wordsIn.Split(' ');
    }

    /// <summary>
    /// Returns the text's own newline count plus the breaks inserted. Words are added one at a time
    /// to a candidate line; when the candidate is wider than lineLength and a break is allowed, the
    /// current line is flushed and the word starts the next line. If the break is vetoed, or the
    /// word alone is too wide, it stays on the line and the line may exceed lineLength.
    /// </summary>
    public static int WrapTextMeshEx(TextMesh mesh, float lineLength, bool useRenderBounds) {
        System.Text.StringBuilder output = new System.Text.StringBuilder(2048);
        int newLineCount = GetNewLineCount(mesh.text);

        // Compute Text size at 10pt and then use that to scale up      
        GUIStyle style = new GUIStyle();
        style.font = mesh.font;
        style.fontSize = mesh.fontSize;
        style.fontStyle = mesh.fontStyle;

        string[] words = WordSplit(mesh.text, g_CheckCJ);

        string currLine = string.Empty;

        foreach (string wsrc in words) {
            if (wsrc.Length > 0) {

                string tmpLine = currLine;
                bool isCJ = IsCJ(wsrc[0]);

                // CJ tokens join without a space, so adjacent characters stay together; other
                // words get a space, which gives the first line a leading space that is trimmed at
                // the end.
                if (!isCJ) {
                    tmpLine = tmpLine + " ";
                }

                tmpLine = tmpLine + wsrc;

                float textWidth;
                if (useRenderBounds) {
                    // The mesh itself is the measuring tool, so its text is put back after each
                    // measurement and replaced only once wrapping ends.
                    var temp = mesh.text;
                    mesh.text = tmpLine;
                    textWidth = mesh.renderer.bounds.extents.x * 2.0f;
                    mesh.text = temp;
                } else {
                    // Same scaling as ComputeSize, so the two paths give the same widths for the
                    // same text.
                    textWidth = (style.CalcSize(new GUIContent(tmpLine)).x * .1f * mesh.characterSize * 1.25f);
                }

                if (textWidth > lineLength) {
                    // With an empty current line the break is taken without consulting
                    // CanBreakLine; otherwise the line's last character and the word's first must
                    // pass the language rules.
                    if (currLine.Length <= 0 || CanBreakLine(currLine[currLine.Length - 1], wsrc[0])) {
                        output.Append(currLine + "\n");
                        currLine = wsrc;
                        newLineCount++;
                        continue;
                    }
                }

                // Reached when the candidate fits or the break was vetoed; the candidate becomes
                // the line either way.
                currLine = tmpLine;
            }
        }

        output.Append(currLine);

        string final = output.ToString();

        // Trim (Can't call Trim(), so doing Substring for now)
        if (final.Length > 0) {
            // Only one leading space is removed; if the result is empty the mesh text is left as
            // it was.
            if (final[0] == ' ') {
                mesh.text = final.Substring(1, final.Length - 1);
            } else {
                mesh.text = final;
            }
        }

        // Text holding one '\n' that gets two inserted breaks returns 3.
        return newLineCount;
    }

    public static float WrapTextMesh(TextMesh mesh, float lineLength) {
        return WrapTextMesh(mesh, lineLength, true);
    }

    /// <summary>
    /// Wraps the mesh and turns the resulting newline count into a vertical offset through
    /// LineCount2Height.
    /// </summary>
    public static float WrapTextMesh(TextMesh mesh, float lineLength, bool useRenderBounds) {
        int newLineCount = WrapTextMeshEx(mesh, lineLength, useRenderBounds);
        return LineCount2Height(mesh, newLineCount);
    }

    /// <summary>
    /// Lower anchors grow by half the line spacing per newline, upper anchors by a full spacing,
    /// middle anchors by none: three newlines at lineSpacing 1 give 1.5, 3 and 0.
    /// </summary>
    public static float LineCount2Height(TextMesh mesh, int newLineCount) {
        switch (mesh.anchor) {
            case TextAnchor.LowerLeft:
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerRight:
                return newLineCount * .5f * mesh.lineSpacing;
            case TextAnchor.UpperLeft:
            case TextAnchor.UpperCenter:
            case TextAnchor.UpperRight:
                return newLineCount * mesh.lineSpacing;
            default:
                break;
        }
        return 0;
    }

    public static void WrapCharSize(TextMesh mesh, float textMaxWidth, float initCharSize) {
        WrapCharSize(mesh, textMaxWidth, initCharSize, 1);
    }

    public static void WrapCharSize(TextMesh mesh, float textMaxWidth, float initCharSize, int maxLineCount) {
        WrapCharSize(mesh, textMaxWidth, initCharSize, maxLineCount, .9f, .05f);
    }

    /// <summary>
    /// Measures with renderer bounds; the shorter overloads fill in one line, a 0.9 shrink step and
    /// a 0.05 minimum size.
    /// </summary>
    public static void WrapCharSize(TextMesh mesh, float textMaxWidth, float initCharSize, int maxLineCount, float step, float minSize) {
        WrapCharSize(mesh, textMaxWidth, initCharSize, maxLineCount, step, minSize, true);
    }

    /// <summary>
    /// Shrinks characterSize from initCharSize by step until wrapping at textMaxWidth needs no more
    /// inserted lines than allowed. A zero or negative width leaves the mesh untouched.
    /// </summary>
    public static void WrapCharSize(TextMesh mesh, float textMaxWidth, float initCharSize, int maxLineCount, float step, float minSize, bool ueRenderBounds) {
        if (textMaxWidth > 0f) {

            // maxLineCount becomes the number of inserted breaks allowed: 1 allows none, 3 allows
            // two, and 0 or less also allows none.
            maxLineCount = Mathf.Max(0, maxLineCount - 1);

            float charSize = initCharSize;
            int newLineCount;

            string newLineDetectText = mesh.text;
            int currNewLineCount = GetNewLineCount(newLineDetectText);

            while (true) {
                mesh.characterSize = charSize;
                newLineCount = WrapTextMeshEx(mesh, textMaxWidth, ueRenderBounds);

                // The text's own newlines are added to the allowance, so only breaks made by
                // wrapping count against it; on success the wrapped text stays in the mesh.
                if (newLineCount <= currNewLineCount + maxLineCount) {
                    break;
                }

                // Restore text
                mesh.text = newLineDetectText;

                // Starting from 1 with the defaults, sizes 1, 0.9, 0.81 and so on are tried 29
                // times down to about 0.052; if that fails too, the loop stops with the original
                // unwrapped text restored and characterSize at the last size tried.
                charSize *= step;
                if (charSize < minSize) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a line may end with endChar and the next begin with startChar, using the
    /// lists for the current g_LineBreakRules.
    /// </summary>
    public static bool CanBreakLine(char endChar, char startChar) {
        switch (g_LineBreakRules) {
            case LineBreakRules.WESTERN_RULES:
                return true;
            case LineBreakRules.CHINESE_TRADITIONAL_RULES:
                return CanBreakLine(endChar, startChar, traditionalChineseLineStartDisallowed, traditionalChineseLineEndDisallowed);
            case LineBreakRules.CHINESE_SIMPLIFIED_RULES:
                return CanBreakLine(endChar, startChar, simplifiedChineseLineStartDisallowed, simplifiedChineseLineEndDisallowed);
            case LineBreakRules.JAPANESE_RULES:
                return CanBreakLine(endChar, startChar, japaneseLineStartDisallowed, japaneseLineEndDisallowed);
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// The start list is checked on startChar before the end list on endChar; either match returns
    /// false, and empty lists allow every break.
    /// </summary>
    public static bool CanBreakLine(char endChar, char startChar, string lineStartDisallowedList, string lineEndDisallowedList) {
        for (var i = 0; i < lineStartDisallowedList.Length; ++i) {
            if (lineStartDisallowedList[i] == startChar) {
                return false;
            }
        }
        for (var i = 0; i < lineEndDisallowedList.Length; ++i) {
            if (lineEndDisallowedList[i] == endChar) {
                return false;
            }
        }

        return true;
    }

    // Hiragana, 3040–309F
    public static bool IsHiragana(char c) {
        return c >= '\u3040' && c <= '\u309f';
    }

    // Kanji, 4E00–9FAF
    public static bool IsKanji(char c) {
        return c >= '\u4e00' && c <= '\u9faf';
    }

    // Katakana, 30A0–30FF
    public static bool IsKatakana(char c) {
        return c >= '\u30a0' && c <= '\u30ff';
    }

    public static bool IsJapanese(char c) {
        return IsKanji(c) || IsHiragana(c) || IsKatakana(c);
    }

    /// <summary>
    /// This range contains the kanji range, so IsCJ in effect covers 4E00–9FFF plus hiragana and
    /// katakana; only single UTF-16 chars are tested, so characters outside the Basic Multilingual
    /// Plane never match.
    /// </summary>
    public static bool IsChinese(char c) {
        return c >= '\u4e00' && c <= '\u9fff';
    }

    public static bool IsCJ(char c) {
        return (IsChinese(c) || IsJapanese(c));
    }

    /// <summary>
    /// Spaces and every CJ character end a token in WordSplit's CJ mode.
    /// </summary>
    public static bool IsSeparator(char c) {
        return c == ' ' || IsCJ(c);
    }

    /// <summary>
    /// Per-token time is 0.1 in CJ mode, where each character is a token, and 0.4 for
    /// space-separated words; both clamp between 2 and 4.5.
    /// </summary>
    public static float ComputeReadTime(string text) {
        if (g_CheckCJ) {
            return ComputeReadTime(text, 2f, 4.5f, 0.1f);
        } else {
            return ComputeReadTime(text, 2f, 4.5f, 0.4f);
        }
    }

    /// <summary>
    /// Token count times wordReadTime, clamped to the range: 8 words × 0.4 = 3.2 stays, 3 words
    /// give 1.2 raised to 2, 20 words give 8 cut to 4.5. In plain mode empty strings from double
    /// spaces count as words.
    /// </summary>
    public static float ComputeReadTime(string text, float minReadTime, float maxReadTime, float wordReadTime) {
        string[] words = WordSplit(text, g_CheckCJ);
        // 200-250 Words Per Minute.
        // http://en.wikipedia.org/wiki/Words_per_minute
        float retTime = Mathf.Max(words.Length * wordReadTime, minReadTime);
        return Mathf.Min(retTime, maxReadTime);
    }
}
