using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

// The head of the generator whose MoveNext part is in SpringScene.Generators16to24.cs (Assault16Generator): the scene
// it runs on, the local its steps keep between resumes, and the enumerator it hands out.
public partial class SpringScene : TutorialScene
{
	[Serializable]
	internal sealed partial class Assault16Generator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene self;
		public Assault16Generator(SpringScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new SpringScene.Assault16Generator.Assault16Enumerator(self);
		}

		[Serializable]
		internal sealed partial class Assault16Enumerator : GenericGeneratorEnumerator<YieldInstruction>
		{
			// The duration shared by the spawn setup and the progress bar.
			internal float spawnTime;
			internal SpringScene scene;
			public Assault16Enumerator(SpringScene self_)
			{
				scene = self_;
			}
		}
	}
}
