/*
 * Holds one blog post read from the data feed: title, id, language code, creation time and an
 * optional position. Latitude and Longitude stay null when the feed gives no value, so readers
 * must check before using them. The Disc values are plain storage with no logic here. Each
 * property only reads or writes its backing field.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace QuasaVan
{
    class BlogPost
    {
        Queue LinkQueue = new Queue();

        double? latitude;
        double? longitude;
        double? discLatitude;
        double? discLongitude;
        /// <summary>
        /// Until set, DiscIndex is 0, Created is DateTime.MinValue and the strings are null.
        /// </summary>
        int discIndex;
        DateTime created;
        string postTitle;
        string postId;
        string language;

        public double? Latitude
        {
            get
            {
                return this.latitude;
            }
            set
            {
                this.latitude = value;
            }
        }

        public double? Longitude
        {
            get
            {
                return this.longitude;
            }
            set
            {
                this.longitude = value;
            }
        }

        public double? DiscLatitude
        {
            get
            {
                return this.discLatitude;
            }
            set
            {
                this.discLatitude = value;
            }
        }
        public double? DiscLongitude
        {
            get
            {
                return this.discLongitude;
            }
            set
            {
                this.discLongitude = value;
            }
        }

        public DateTime Created
        {
            get
            {
                return this.created;
            }
            set
            {
                this.created = value;
            }
        }
        public string PostTitle
        {
            get
            {
                return this.postTitle;
            }
            set
            {
                this.postTitle = value;
            }
        }
        public string PostId
        {
            get
            {
                return this.postId;
            }
            set
            {
                this.postId = value;
            }
        }
        public string Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }
        public int DiscIndex
        {
            get
            {
                return this.discIndex;
            }
            set
            {
                this.discIndex = value;
            }
        }
    }
}
