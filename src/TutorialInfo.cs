/*
 * Holds fixed tutorial data as plain lists and arrays, with no behaviour of its own: an ordered
 * table of click targets indexed by tutorial step, plus two lists of step numbers. None of it is
 * saved with the game, because GameState marks its instance non-serialized and creates a fresh one
 * each time.
 */
using System.Collections.Generic;


public class TutorialInfo
{
    /// <summary>
    /// Step numbers whose talk gets a next button, going by the name; the values are distinct and
    /// range from 0 to 20.
    /// </summary>
    public List<int> tutorTalkNextButtonFor = new List<int>()
    {
        0, 1, 2, 3, 4, 12, 19, 20
    };
    /// <summary>
    /// Step numbers, distinct and in ascending order, ranging from 1 to 79.
    /// </summary>
    public List<int> tutorMoveAdvanceTalkToo = new List<int>{
        1, 2, 3, 4, 6, 7, 17, 18, 41, 42, 62, 63, 79
    };
    /// <summary>
    /// The four places a player can be told to click; Flower2 is the only garden pile named among
    /// them.
    /// </summary>
    public enum ClickPosition
    {
        Flower2, Beehive, Deck, WorkingPile
    };
    /// <summary>
    /// Indexed by tutorial step number, from 0 to 78, so 79 entries; the trailing comments give
    /// each index and mark where a new tutorial segment begins, for example Tutorial2 at step 3.
    /// </summary>
    public ClickPosition[] tutorSteps = {
        ClickPosition.Flower2, //0, Green Ally
	ClickPosition.Beehive, //1
	ClickPosition.Beehive, //2
	ClickPosition.Deck, //3, Tutorial2
	ClickPosition.Deck, //4
	ClickPosition.Deck, //5
	ClickPosition.WorkingPile, //6
	ClickPosition.Deck, //7, Tutorial3
	ClickPosition.WorkingPile, //8
	ClickPosition.WorkingPile,  //9
	ClickPosition.Deck, //10, Tutorial4
	ClickPosition.Deck, //11
	ClickPosition.Deck, //12
	ClickPosition.Deck, //13
	ClickPosition.Deck, //14
	ClickPosition.WorkingPile, //15
	ClickPosition.WorkingPile, //16, Tutorial5
	ClickPosition.Beehive, //17
	ClickPosition.Beehive, //18
	ClickPosition.Beehive, //19
	ClickPosition.Beehive, //20
	ClickPosition.Beehive, //21
	ClickPosition.Deck,  //22, Tutorial6
	ClickPosition.WorkingPile, //23
	ClickPosition.Deck, //24
	ClickPosition.WorkingPile, //25
	ClickPosition.WorkingPile, //26
	ClickPosition.Deck, //27
	ClickPosition.Deck, //28
	ClickPosition.WorkingPile, //29
	ClickPosition.Deck, //30
	ClickPosition.WorkingPile, //31
	ClickPosition.Beehive, //32
	ClickPosition.Deck, //33
	ClickPosition.Deck, //34
	ClickPosition.Deck, //35
	ClickPosition.Deck, //36
	ClickPosition.WorkingPile, //37
	ClickPosition.WorkingPile, //38
	ClickPosition.Beehive, //39
	ClickPosition.Beehive, //40
	ClickPosition.Deck,  //41, Tutorial7
	ClickPosition.Deck, //42
	ClickPosition.WorkingPile, //43
	ClickPosition.WorkingPile, //44
	ClickPosition.Deck, //45
	ClickPosition.WorkingPile, //46
	ClickPosition.WorkingPile, //47
	ClickPosition.Deck, //48
	ClickPosition.WorkingPile, //49
	ClickPosition.WorkingPile, //50
	ClickPosition.Deck, //51
	ClickPosition.WorkingPile, //52
	ClickPosition.WorkingPile, //53
	ClickPosition.Deck, //54
	ClickPosition.WorkingPile, //55
	ClickPosition.WorkingPile, //56
	ClickPosition.Deck, //57
	ClickPosition.WorkingPile, //58
	ClickPosition.WorkingPile, //59
	ClickPosition.Deck, //60
	ClickPosition.WorkingPile, //61
	ClickPosition.WorkingPile, //62
	ClickPosition.Deck, //63
	ClickPosition.Deck, //64, Tutorial8
	ClickPosition.WorkingPile, //65
	ClickPosition.WorkingPile, //66
	ClickPosition.Beehive, //67
	ClickPosition.WorkingPile, //68
	ClickPosition.WorkingPile, //69
	ClickPosition.Deck, //70
	ClickPosition.WorkingPile, //71
	ClickPosition.WorkingPile, //72
	ClickPosition.Deck, //73
	ClickPosition.WorkingPile, //74
	ClickPosition.WorkingPile, //75
	ClickPosition.Deck, //76
	ClickPosition.WorkingPile, //77
	ClickPosition.WorkingPile //78
    };
}
