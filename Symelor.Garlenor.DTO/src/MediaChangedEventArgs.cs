/*
 * Event data naming a media and, optionally, the context that changed. The copy constructor
 * rebuilds the media through the Media copy constructor but shares the same Context reference with
 * the source.
 */
using System;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class MediaChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the media that has been changed.
        /// </summary>
        public Media Media { get; private set; }

        /// <summary>
        /// Gets the changed context.
        /// </summary>
        public ContextBase Context { get; private set; }
        

        public MediaChangedEventArgs()
            : base()
        {
        }

        public MediaChangedEventArgs(Media media)
            : base()
        {
            Media = media;
        }

        public MediaChangedEventArgs(Media media, ContextBase context)
            : base()
        {
            Media = media;
            Context = context;
        }

        public MediaChangedEventArgs(MediaChangedEventArgs sourceArgs)
            : base()
        {
            // The context is shared by reference, not copied.
            Context = sourceArgs.Context;
            if (sourceArgs.Media != null)
            {
                // Gives the copy its own transponder objects and keeps the source's selected
                // position.
                this.Media = new Media(sourceArgs.Media);
            }
            else
            {
                this.Media = null;
            }
        }
    }
}
