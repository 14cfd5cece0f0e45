using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

// The heads of the generators whose MoveNext parts are in AutumnScene.Generators17to21.cs (Assault17Generator) and
// AutumnScene.Generators33to37.cs (Assault33Generator): the scene they run on, the locals their steps keep between
// resumes, and the enumerator each hands out.
public partial class AutumnScene : TutorialScene
{
	[Serializable]
	internal sealed partial class Assault17Generator : GenericGenerator<YieldInstruction>
	{
		internal AutumnScene self;
		public Assault17Generator(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.Assault17Generator.Assault17Enumerator(self);
		}

		[Serializable]
		internal sealed partial class Assault17Enumerator : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The JumpBase found on "FG_Peak" (null without one), and that object.
			internal JumpBase jumpBase;
			internal GameObject jumpBaseGO;
			// The total wave window and the delay before the second setup.
			internal float waveTime;
			internal float secondWaveDelay;
			internal AutumnScene scene;
			public Assault17Enumerator(AutumnScene self_)
			{
				scene = self_;
			}
		}
	}

	[Serializable]
	internal sealed partial class Assault33Generator : GenericGenerator<YieldInstruction>
	{
		internal AutumnScene self;
		public Assault33Generator(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.Assault33Generator.Assault33Enumerator(self);
		}

		[Serializable]
		internal sealed partial class Assault33Enumerator : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The duration of the current spawn setup.
			internal float waveTime;
			internal AutumnScene scene;
			public Assault33Enumerator(AutumnScene self_)
			{
				scene = self_;
			}
		}
	}
}
