/*
 * A step that always fails: Do reports its Name to Processor as an install error and returns
 * false.
 */
namespace InstInterface.InstallerActions
{
	public class DebugErrorAction: InstallerAction
	{
		public override string Name
		{
			get
			{
				return "не пройдено тестирование на стенде";
			}
		}

		public override bool Do()
		{
			this.Processor.InstallProcessError(this.Name);
			return false;
		}

		public override void Undo()
		{
		}
	}
}
