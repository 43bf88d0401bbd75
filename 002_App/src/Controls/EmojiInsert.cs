/*
 * Replaces the text box's selection with the emoji and leaves the caret right after it.
 */
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Controls;

/// <summary>텍스트 상자 캐럿 위치에 이모지를 끼워 넣는다. 선택 구간은 이모지로 치환된다.</summary>
public static class EmojiInsert
{
    public static void Into(TextBox box, string emoji)
    {
        var selectionStart = box.SelectionStart;
        var selectionLength = box.SelectionLength;
        var text = box.Text;
        // An out-of-range start falls back to appending at the end with nothing selected, so
        // Remove and Insert stay in bounds.
        if (selectionStart < 0 || selectionStart > text.Length)
        {
            selectionStart = text.Length;
            selectionLength = 0;
        }
        box.Text = text.Remove(selectionStart, selectionLength).Insert(selectionStart, emoji);
        box.SelectionStart = selectionStart + emoji.Length;
        box.SelectionLength = 0;
    }
}
