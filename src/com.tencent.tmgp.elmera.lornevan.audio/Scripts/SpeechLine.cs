/*
 * Immutable value describing one line of speech: the audio file ID and playback parameter, display
 * text, localization ID, character, emotion, shake settings, portrait side and length. Setters are
 * private, so a line is filled only by the constructor or left at default values. Equals compares
 * every field, and ToString formats them all for debugging.
 */
#region

using System;
using System.Runtime.CompilerServices;

#endregion

namespace Carbon.Audio.Unity {
    public struct SpeechLine : IEquatable< SpeechLine > {
        public WwiseShortID	FileID				{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public float		PlaybackParameter	{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public string		Text				{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public string		Emotion				{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public string		ShakeSettings		{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public bool			ShowPortraitOnLeft	{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public string		LocalizationID		{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public string		Character			{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }
        public float		Length				{ [MethodImpl(MethodImplOptions.NoInlining)] get; private set; }

        /// <summary>
        /// The parameter order differs from the property order: localizationID and character come
        /// before emotion and shakeSettings, so positional calls must follow this signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpeechLine(
            WwiseShortID fileID,
            float playbackParameter,
            string text,
            string localizationID,
            string character,
            string emotion,
            string shakeSettings,
            bool showPortraitOnLeft,
            float length
        ) {
            FileID				= fileID;
            PlaybackParameter	= playbackParameter;
            Text				= text;
            Emotion				= emotion;
            ShakeSettings		= shakeSettings;
            ShowPortraitOnLeft	= showPortraitOnLeft;
            LocalizationID		= localizationID;
            Character			= character;
            Length				= length;
        }

        /// <summary>
        /// Strings compare by value, so lines built from equal text match, and two default lines
        /// with null strings are equal. Floats compare with ==, so a line whose PlaybackParameter
        /// or Length is NaN never equals even itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals( SpeechLine other ) {
            return FileID				== other.FileID
                && PlaybackParameter	== other.PlaybackParameter
                && Text					== other.Text
                && Emotion				== other.Emotion
                && ShakeSettings		== other.ShakeSettings
                && ShowPortraitOnLeft	== other.ShowPortraitOnLeft
                && LocalizationID		== other.LocalizationID
                && Character			== other.Character
                && Length				== other.Length;
        }

        /// <summary>
        /// Null strings appear as empty text in the interpolated output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            return $"{nameof(FileID)}: {FileID}, {nameof(PlaybackParameter)}: {PlaybackParameter}, " +
                   $"{nameof(Text)}: {Text}, {nameof(Emotion)}: {Emotion}, {nameof(ShakeSettings)}: {ShakeSettings} " +
                   $"{nameof(ShowPortraitOnLeft)}: {ShowPortraitOnLeft}, {nameof(LocalizationID)}: {LocalizationID}, " +
                   $"{nameof(Character)}: {Character}, {nameof(Length)}: {Length}";
        }
    }
}
