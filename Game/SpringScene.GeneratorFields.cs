using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

// The head of the generator whose MoveNext part is in SpringScene.Generators16to24.cs (uo, Assault16): the scene
// it runs on, the local its steps keep between resumes, and the enumerator it hands out.
public partial class SpringScene : TutorialScene
{
	[Serializable]
	internal sealed partial class uo : GenericGenerator<YieldInstruction>
	{
		internal SpringScene self;
		public uo(SpringScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new SpringScene.uo.uq(self);
		}

		[Serializable]
		internal sealed partial class uq : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The duration shared by the spawn setup and the progress bar.
			internal float cii;
			internal SpringScene cij;
			public uq(SpringScene self_)
			{
				cij = self_;
			}
		}
	}
}
