/*
 * Keeps the undo list and its position, using HistoryList's SelectedIndex as that position. Add
 * drops any redo branch and appends an action that is already applied. Undo, Redo and setCurrent
 * replay actions one at a time, and prevCurrent tracks how far replay has got.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Conversator
{
    public static class History
    {
        /// <summary>
        /// prevCurrent is assigned before SelectedIndex, so a handler that reacts to the selection
        /// change by calling setCurrent finds nothing left to replay.
        /// </summary>
        public static int current { get => MainWindow.main.HistoryList.SelectedIndex; set => MainWindow.main.HistoryList.SelectedIndex = prevCurrent = value; }
        /// <summary>
        /// Going from 3 to 1 undoes actions[3] and then actions[2]; going from 1 to 3 redoes
        /// actions[2] and then actions[3].
        /// </summary>
        public static void setCurrent(int value)
        {
            if(value < prevCurrent)
            {
                while(prevCurrent != value)
                {
                    actions[prevCurrent--].Undo();
                }
            }
            else if(value > prevCurrent)
            {
                while(prevCurrent != value)
                {
                    actions[++prevCurrent].Redo();
                }
            }
        }
        public static ObservableCollection<Action> actions = new ObservableCollection<Action>() { new Action.Initial() };
        private static int prevCurrent = current;
        
        public static void Add(Action action)
        {
            // With five entries and current at 2, entries 4 and 3 are removed, so the new action
            // lands at position 3.
            for(int i=actions.Count-1; i>current; i--)
                actions.RemoveAt(i);

            actions.Add(action);
            current++;
        }
        public static void Undo()
        {
            if (current == 0)
                return;

            actions[current].Undo();
            current--;
        }
        public static void Redo()
        {
            if (current == actions.Count() - 1)
                return;

            actions[current + 1].Redo();
            current++;
        }
    }
}
