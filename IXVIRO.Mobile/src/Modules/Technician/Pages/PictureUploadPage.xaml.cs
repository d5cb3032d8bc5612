/*
 * Defines the data shapes for picture uploads: each picture type entry owns its own photo and
 * attachment collections, an upload request pairs a type with a local path and optional metadata,
 * and each photo gets a unique identifier.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using System;
using System.Text.Json;
using IXVIRO.Common.Models.DTOs;
using Microsoft.Maui.Storage;
using IXVIRO.Mobile.Services;
using Microsoft.Maui.Platform;
using Android.Text;
using Microsoft.Maui.Media;
using Microsoft.Maui;
using IXVIRO.Mobile.Modules.Technician.Services;
using System.Collections.Generic;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace IXVIRO.Mobile.Modules.Technician.Pages
{
    public record PictureTypeItem(PictureType Type, string DisplayName, string Code, Guid id)
    {
        /// <summary>
        /// Observable, so bound views refresh when photos are added or removed; get-only, so each
        /// item keeps one collection instance.
        /// </summary>
        public ObservableCollection<Photo> Pics { get; } = new();
        public ObservableCollection<AttachmentDto> Attachments { get; } = new();
    };

    public class PhotoUploadRequest
    {
        public PictureType PictureType { get; set; }
        public string LocalPath { get; set; } = string.Empty;
        public Dictionary<string, string>? Metadata { get; set; }
    }
    public class Photo
    {
        /// <summary>
        /// Set once at construction, so two photos of the same file still differ.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public FileResult Pic { get; set; }
        public ImageSource Thumbnail { get; set; }
        public string? Path { get; set; }
    }
}
