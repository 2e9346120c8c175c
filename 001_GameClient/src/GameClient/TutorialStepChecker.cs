/*
 * Counts TutorialStep events for the step number set as the task parameter, under the key
 * TutorialStep_{param}.
 */
namespace GameClient
{
    public class TutorialStepChecker : TaskChecker
    {
        int param;
        public override int TaskProgress => GetStat<int>($"TutorialStep_{param}");
        public override void SetTaskParam(string paramStr)
        {
            param = System.Convert.ToInt32(paramStr);
        }
        
        protected override ClientEvent[] EventEnums => new[] {TaskEvent.TutorialStep};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // args[0] must be a string holding digits. A boxed int throws InvalidCastException,
            // and text such as abc throws FormatException.
            if (param == int.Parse((string)args[0]))
            {
                SetStat($"TutorialStep_{param}",TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
