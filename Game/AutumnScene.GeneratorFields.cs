using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

// The heads of the generators whose MoveNext parts are in AutumnScene.Generators17to21.cs (jb, Assault17) and
// AutumnScene.Generators33to37.cs (kn, Assault33): the scene they run on, the locals their steps keep between
// resumes, and the enumerator each hands out.
public partial class AutumnScene : TutorialScene
{
	[Serializable]
	internal sealed partial class jb : GenericGenerator<YieldInstruction>
	{
		internal AutumnScene self;
		public jb(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.jb.jc(self);
		}

		[Serializable]
		internal sealed partial class jc : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The JumpBase found on "FG_Peak" (null without one), and that object.
			internal JumpBase bgp;
			internal GameObject bgq;
			// The total wave window and the delay before the second setup.
			internal float bgr;
			internal float bgs;
			internal AutumnScene bgt;
			public jc(AutumnScene self_)
			{
				bgt = self_;
			}
		}
	}

	[Serializable]
	internal sealed partial class kn : GenericGenerator<YieldInstruction>
	{
		internal AutumnScene self;
		public kn(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.kn.ko(self);
		}

		[Serializable]
		internal sealed partial class ko : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The duration of the current spawn setup.
			internal float biz;
			internal AutumnScene bja;
			public ko(AutumnScene self_)
			{
				bja = self_;
			}
		}
	}
}
