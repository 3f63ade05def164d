using System;
using System.Collections.Generic;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// This class combines actions (milestones) into one milestone; all actions are performed in the same order the are placed in list of actions
    /// </summary>
    public class CompositeAction : InstallerAction
    {
        #region Private fields

        string customName;

        #endregion

        #region Protected fields
        
        /// <summary>
        /// Current action index 
        /// </summary>
        protected int actionNumber;

        /// <summary>
        /// List with actions to do
        /// </summary>
        protected List<InstallerAction> actions = new List<InstallerAction>();

        #endregion

        #region Public fields

        /// <summary>
        /// Name of the action
        /// </summary>
        public override string Name
        {
            get
            {
                // Falls back to a fixed name while CustomName is null.
                return customName ?? "Composite action";
            }
        }

        /// <summary>
        /// Set custom name for action
        /// </summary>
        public string CustomName
        {
            get
            {
                return customName;
            }
            set
            {
                customName = value;
            }
        }

        /// <summary>
        /// List with actions to do
        /// </summary>
        public List<InstallerAction> Actions
        {
            get
            {
                return actions;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Do the action
        /// </summary>
        /// <returns>True if the action performed sucessfully, otherwise false</returns>
        public override bool Do()
        {
            Logger.Write(string.Format("Composite action '{0}' started", Name));
            // Reset so Undo knows how far this run got; it stays at the index of the step that
            // failed or was aborted.
            actionNumber = 0;

            while (actionNumber < actions.Count)
            {
                // Abort is checked only between steps, never while one is running.
                if (Processor != null && Processor.IsAbortedByUser)
                    return false;

                actions[actionNumber].Processor = Processor;
				actions[actionNumber].Product = Product;
                // Each child's StartPercent is read as a percentage of this action's range and
                // overwritten in place. Example: range 20..60 with child start 50 gives 20 +
                // 40*50/100 = 40.
                actions[actionNumber].StartPercent = StartPercent + (int)((EndPercent - StartPercent) * actions[actionNumber].StartPercent / 100.0);
                // The end of each step is the next child's start, read before that child is
                // rescaled; the last step ends at this action's EndPercent. Children must
                // therefore be ordered by rising StartPercent.
                actions[actionNumber].EndPercent = actionNumber < actions.Count - 1 ? StartPercent + (int)((EndPercent - StartPercent) * actions[actionNumber + 1].StartPercent / 100.0) : EndPercent;

                try
                {
                    Logger.Write(string.Format("Composite action {0}:", actions[actionNumber].Name));
                    bool result = actions[actionNumber].Do();
                    Logger.Write(string.Format("Action [{0}] finished with result {1}", actions[actionNumber].Name, result));

                    // A false result is turned into an exception so both failure paths report the
                    // same way and stop the sequence.
                    if (!result)
                        throw new Exception(string.Format("Failed to perform installation step: {0}", actions[actionNumber]));
                }
                catch (Exception ex)
                {
                    Logger.Write("Action [" + this.Name + "] got the exception: " + ex.GetType() + " " + ex, Logger.MessageStatus.Error);
                    // Processor is dereferenced here without the null check used above.
                    Processor.InstallProcessError("Error occured: " + ex.Message);

                    return false;
                }

                ++actionNumber;
            }

            Logger.Write(string.Format("Composite action '{0}' finished", Name));
            return true;
        }

        /// <summary>
        /// Undo the action (e.g. revert the changes made by action)
        /// </summary>
        public override void Undo()
        {
            int i;
            // Walks backwards from the failed or last-reached step, including that step itself, so
            // each Undo must tolerate a step that only partly ran or never ran.
            for (i = actionNumber; i >= 0; --i)
            {
                try
                {
                    Logger.Write("Composite action cancelation for " + actions[i].Name);
                    actions[i].Undo();
                    Logger.Write(string.Format("Action {0} cancelled", actions[i].Name));
                }
                catch (Exception ex)
                {
                    // A failing Undo is logged and the remaining steps are still undone.
                    Logger.Write("Undoing composite action [" + this.Name + "] got the exception: " + ex, Logger.MessageStatus.Error);
                }
            }
        }

        #endregion
    }
}
