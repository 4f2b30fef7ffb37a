#region

using System.Runtime.CompilerServices;

#endregion

namespace Carbon.Audio.Unity {
    public class SpeechLineSet {
        public WwiseShortID	FileID			{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public SpeechLine[]	Lines			{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public int			LinePosition	{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; } = -1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryIncrementLinePosition() {
            if ( LinePosition + 1 >= Lines.Length ) {
                return false;
            }
            ++LinePosition;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ZeroLinePosition() {
            LinePosition = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetCurrentSpeechLine( SpeechObject speechObject, out SpeechLine line, out SpeechService.SpeechRequestResult result ) {
            speechObject.CurrentLineSet = this;
            bool hasLine = LinePosition < Lines.Length;
            line	= hasLine ? Lines[ LinePosition ] : default;
            result	= hasLine ? SpeechService.SpeechRequestResult.Success : SpeechService.SpeechRequestResult.DeniedLineEmpty;
            return hasLine;
        }
    }
}
