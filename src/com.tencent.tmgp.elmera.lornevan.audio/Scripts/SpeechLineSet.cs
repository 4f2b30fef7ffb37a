/*
 * Steps through an array of speech lines by a position that starts at -1, before the first line.
 * TryIncrementLinePosition advances it and saves where it stood so RestoreLinePosition can undo
 * one advance, while ResetLinePosition and ZeroLinePosition rewind. TryGetCurrentSpeechLine reads
 * the line at the position and makes this set the speech object's current one even when there is
 * no line.
 */
#region

using System.Runtime.CompilerServices;

#endregion

namespace Carbon.Audio.Unity {
    public class SpeechLineSet {
        public WwiseShortID	FileID			{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public SpeechLine[]	Lines			{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public int			LinePosition	{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; } = -1;

        // where the last advance started from, for a request that is denied after it
        private int mLinePositionBeforeAdvance = -1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryIncrementLinePosition() {
            mLinePositionBeforeAdvance = LinePosition;
            // The saved position is taken before this check, so with 3 lines a failed advance from
            // 2 leaves both at 2 and a later restore changes nothing.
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

        // the next request takes the first line
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetLinePosition() {
            LinePosition = -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestoreLinePosition() {
            LinePosition = mLinePositionBeforeAdvance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetCurrentSpeechLine( SpeechObject speechObject, out SpeechLine line, out SpeechService.SpeechRequestResult result ) {
            speechObject.CurrentLineSet = this;
            // A position past the end gives DeniedLineEmpty, as after ZeroLinePosition on an empty
            // array (0 < 0 fails); the position must be at least 0 here, since -1 would index
            // Lines[-1].
            bool hasLine = LinePosition < Lines.Length;
            line	= hasLine ? Lines[ LinePosition ] : default;
            result	= hasLine ? SpeechService.SpeechRequestResult.Success : SpeechService.SpeechRequestResult.DeniedLineEmpty;
            return hasLine;
        }
    }
}
