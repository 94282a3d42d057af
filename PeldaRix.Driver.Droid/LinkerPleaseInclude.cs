/*
 * Holds code that only references framework types, so the Xamarin linker treats them as used and
 * keeps them in the linked build.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Firebase.Iid;
using Microsoft.WindowsAzure.MobileServices;
using PeldaRix.Services;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Forms;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Maps.Android;
using Java.IO;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using PeldaRix.Driver;
using PeldaRix.Driver.Droid;

namespace PeldaRix.Driver.Droid
{    
    public  class LinkerPleaseInclude
    {
        public void Include()
        {
            // Constructing ReferenceConverter is enough to keep its type; the instance is
            // discarded.
            var json = new System.ComponentModel.ReferenceConverter(typeof(void));
        }
    }
}
