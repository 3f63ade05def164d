/*
 * Runs a list of child installer actions in order, stopping at the first failure or user abort,
 * and maps each child's progress range into its own. Each child receives this action's Processor
 * and Product just before it runs. actionNumber records how far Do got, and Undo walks back from
 * that index to the first child.
 */
using System;
using System.Collections.Generic;

namespace InstInterface.InstallerActions
{
    public class CompositeAction : InstallerAction
    {
        public override string Name
        {
            get
            {
                return CustomName ?? "Встроенный набор";
            }
        }

        private string customName;
        /// <summary>
        /// Переопределить название действия.
        /// </summary>
        public string CustomName
        {
            get { return customName; }
            set { customName = value; }
        }
        /// <summary>
        /// Номер текущего действия.
        /// </summary>
        protected int actionNumber;
        /// <summary>
        /// Действия, которые необходимо выполнить.
        /// </summary>
        protected List<InstallerAction> actions;
        public List<InstallerAction> Actions
        {
            get { return actions; }
        }
        public override bool Do()
        {
            bool idDo;

            Logger.Write(string.Format("Запущено действие \"{0}\".", Name));
            actionNumber = 0;
            // Checked before every child, so an abort stops the run between children, not inside
            // one.
            for (; actionNumber < actions.Count; actionNumber++)
            {
                if (Processor != null && Processor.IsAbortedByUser)
                {
                    return false;
                }

                actions[actionNumber].Processor = Processor;
                actions[actionNumber].Product = Product;
                // A child's own StartPercent is read as a percentage of this action's range: with
                // StartPercent 20, EndPercent 60 and a child value of 50, the child starts at 20 +
                // (int)(40*50/100) = 40.
                actions[actionNumber].StartPercent = StartPercent + (int)((EndPercent - StartPercent)*actions[actionNumber].StartPercent/100d);
                if (actionNumber < actions.Count - 1)
                {
                    // The end comes from the next child's still unscaled StartPercent, so children
                    // need rising StartPercent values; the last child ends where this action ends.
                    actions[actionNumber].EndPercent = StartPercent + (int)((EndPercent - StartPercent)*actions[actionNumber + 1].StartPercent/100d);
                }
                else
                {
                    actions[actionNumber].EndPercent = EndPercent;
                }
                try
                {
                    Logger.Write(string.Format("Выполняется действие \"{0}\"", actions[actionNumber].Name));
                    idDo = actions[actionNumber].Do();
                    Logger.Write(string.Format("Действие \"{0}\" выполнилось с кодом ({1})", actions[actionNumber].Name, idDo));
                    // A false result becomes an exception so it takes the same logging and error
                    // report path as a thrown one.
                    if (!idDo) throw new Exception(string.Format("Действие \"{0}\" выполнилось с ошибкой.", actions[actionNumber]));
                }
                catch (Exception e)
                {
                    Logger.Write("Error in " + Name + ": " + e.GetType() + " " + e, Logger.MessageStatus.Error);
                    Processor.InstallProcessError("Произошла ошибка при установке\r\n" + e.Message);
                    return false;
                }
            }

            Logger.Write(string.Format("Действие \"{0}\" выполнено успешно.", Name));
            return true;
        }
        public override void Undo()
        {
            // Goes backwards from the child reached last to the first one; an exception in one
            // child's Undo is logged and the loop goes on with the rest.
            for (int i = actionNumber; i >= 0; i--)
            {
                try
                {
                    Logger.Write(string.Format("Запущен откат \"{0}\".", actions[i].Name));
                    actions[i].Undo();
                    Logger.Write(string.Format("\"{0}\" успешно откачен.", actions[i].Name));    
                }
                catch (Exception e)
                {
                    Logger.Write(string.Format("Откат {0} завершился с ошибкой: {1}", Name, e), Logger.MessageStatus.Error);
                }
            }
        }
    }
}
