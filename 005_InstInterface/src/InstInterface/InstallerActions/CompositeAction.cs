/*
 * Runs a list of child installer actions in order as one action, mapping each child's percentage
 * range into its own StartPercent to EndPercent span. Do passes its Processor and Product to each
 * child and stops at the first child that returns false or throws. It records how far it got in
 * actionNumber, and Undo later reads that index to roll children back in reverse order.
 */
using System;
using System.Collections.Generic;

namespace InstInterface.InstallerActions
{
    public class CompositeAction : InstallerAction
    {
        private string customName;

        public override string Name
        {
            get
            {
                // Falls back to a fixed label when no CustomName has been set.
                return customName ?? "Composite Action";
            }
        }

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
        /// Index of the child being run, kept between Do and Undo so Undo knows where to start.
        /// </summary>
        protected int actionNumber;

        protected List<InstallerAction> actions;
        public List<InstallerAction> Actions
        {
            get
            {
                return actions;
            }
        }

        public override bool Do()
        {
            bool doResult=false;

            Logger.Write("[TEST] [" + this.Name + "] Composite Action: Start");
            actionNumber = 0;

            // Each pass checks for a user abort before the next child starts, and an abort returns
            // false without reporting an error.
            for (; actionNumber < actions.Count; actionNumber++)
            {
                if (Processor != null && Processor.IsAbortedByUser) return false;
                actions[actionNumber].Processor = Processor;
                actions[actionNumber].Product = (IProductInstallInstruction)Product;
                // A child's StartPercent is read as a share of this action's range and
                // overwritten, so with a 20 to 60 range a child start of 50 becomes 20 + 40 * 50 /
                // 100 = 40.
                actions[actionNumber].StartPercent = this.StartPercent + (int)((this.EndPercent - this.StartPercent) * (actions[actionNumber].StartPercent) / 100.0);

                // The end uses the next child's StartPercent before that child is rescaled, and
                // the last child ends exactly at this action's EndPercent.
                actions[actionNumber].EndPercent = (actionNumber < (this.actions.Count - 1) ? this.StartPercent + (int)((this.EndPercent - this.StartPercent) * (actions[actionNumber + 1].StartPercent) / 100.0) : this.EndPercent);
                
                // try to Do action
                try
                {
                    Logger.Write(String.Format("[{0}] Composite Action: Start", actions[actionNumber].Name));

                    doResult = actions[actionNumber].Do();
                    Logger.Write(String.Format("[{0}] Composite Action: Done, result {1}", actions[actionNumber].Name, doResult));

                    // A false result is turned into an exception so it goes through the same
                    // log-and-report path as a thrown error.
                    if (doResult != true)
                        throw new Exception("Error while Do ->" + actions[actionNumber] );

                }
                catch (Exception ex)
                {
                    Logger.Write("[" + this.Name + "] Error : " + ex.GetType() + " : " + ex, Logger.MessageStatus.Error);
                    Processor.InstallProcessError("Прерывание установки: " + ex.Message);
                    return false;
                }
            }

            Logger.Write(String.Format("[{0}] Composite Action: Finish", this.Name));
            return true;
        }

        public override void Undo()
        {
            // Walks backwards from the child where Do stopped, including that child, down to the
            // first child.
            int number = actionNumber;
            for (; number >= 0; number--)
            {
                try
                {
                    Logger.Write(String.Format("Composite Action: Deleting {0}", actions[number].Name));
                    actions[number].Undo();
                    Logger.Write(String.Format("Composite Action: Deleted {0}", actions[number].Name));
                    
                }
                catch (Exception ex)
                {
                    // A failing child Undo is logged and the loop moves on to earlier children.
                    Logger.Write("[" + this.Name + "] Error : " + ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
