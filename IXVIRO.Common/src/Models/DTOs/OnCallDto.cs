/*
 * Mirrors the JSON store document of an external API for System.Text.Json, with each property
 * bound to its exact key through JsonPropertyName. Deserialization fills OnCallStoreDocumentDto,
 * whose Data holds OnCallStoreDataDto, which in turn nests contact, hours, organization and
 * phone-number objects. Reference and nullable members stay null when their key is absent, while
 * non-nullable bool and int members fall back to false and 0. Four nested types declare no
 * members, so their objects are read but none of their content is kept.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IXVIRO.Common.Models.DTOs
{
    // Root document returned by OnCall API (store info)
    public class OnCallStoreDocumentDto
    {
        /// <summary>
        /// Initialized to an empty string, so a document without a collection key yields empty text
        /// instead of null.
        /// </summary>
        [JsonPropertyName("collection")]
        public string Collection { get; set; } = string.Empty;

        /// <summary>
        /// Pre-built so a missing data key still gives an object to read from; a JSON null for data
        /// does replace it with null.
        /// </summary>
        [JsonPropertyName("data")]
        public OnCallStoreDataDto Data { get; set; } = new OnCallStoreDataDto();
    }

    // -------------------------
    // Data
    // -------------------------
    public class OnCallStoreDataDto
    {
        [JsonPropertyName("updateContact")]
        public OnCallUpdateContactDto? UpdateContact { get; set; }

        [JsonPropertyName("address")]
        public OnCallAddressDto? Address { get; set; }

        [JsonPropertyName("openStoreContact")]
        public OnCallOpenStoreContactDto? OpenStoreContact { get; set; }

        [JsonPropertyName("defaultTimes")]
        public OnCallDefaultTimesDto? DefaultTimes { get; set; }

        [JsonPropertyName("labels")]
        public OnCallLabelsDto? Labels { get; set; }

        [JsonPropertyName("_id")]
        public string? _id { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        [JsonPropertyName("notes")]
        public List<string>? Notes { get; set; }

        /// <summary>
        /// A missing updatesAsNeeded key reads as false; a JSON null here makes System.Text.Json
        /// throw, because bool cannot hold null.
        /// </summary>
        [JsonPropertyName("updatesAsNeeded")]
        public bool UpdatesAsNeeded { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("organization")]
        public OnCallOrganizationDto? Organization { get; set; }

        [JsonPropertyName("storeNumber")]
        public string? StoreNumber { get; set; }

        /// <summary>
        /// Created and Updated are parsed by System.Text.Json, which expects ISO 8601 text; any
        /// other format fails the whole deserialization.
        /// </summary>
        [JsonPropertyName("created")]
        public DateTime? Created { get; set; }

        [JsonPropertyName("updated")]
        public DateTime? Updated { get; set; }

        [JsonPropertyName("phoneNumbers")]
        public List<OnCallPhoneNumberDto>? PhoneNumbers { get; set; }

        [JsonPropertyName("directory")]
        public List<OnCallDirectoryEntryDto>? Directory { get; set; }

        [JsonPropertyName("updatedBy")]
        public string? UpdatedBy { get; set; }

        [JsonPropertyName("createdBy")]
        public OnCallCreatedByDto? CreatedBy { get; set; }

        /// <summary>
        /// A missing __v reads as 0; a fractional or null value fails deserialization.
        /// </summary>
        [JsonPropertyName("__v")]
        public int __v { get; set; }

        [JsonPropertyName("billingPrinterNumber")]
        public string? BillingPrinterNumber { get; set; }

        [JsonPropertyName("dispatchPrinterNumber")]
        public string? DispatchPrinterNumber { get; set; }

        [JsonPropertyName("financialNotes")]
        public string? FinancialNotes { get; set; }

        /// <summary>
        /// Timezone stays raw text and is not turned into a TimeZoneInfo or offset here.
        /// </summary>
        [JsonPropertyName("timezone")]
        public string? Timezone { get; set; }

        [JsonPropertyName("storeNotes")]
        public string? StoreNotes { get; set; }
    }

    // -------------------------
    // Common small DTOs
    // -------------------------
    public class OnCallUpdateContactDto
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("email")]
        public string? Email { get; set; }

        [JsonPropertyName("phone")]
        public string? Phone { get; set; }
    }

    public class OnCallOpenStoreContactDto
    {
        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("display")]
        public string? Display { get; set; }
    }

    public class OnCallDefaultTimesDto
    {
        [JsonPropertyName("weekday")]
        public OnCallDayTimeDto? Weekday { get; set; }

        [JsonPropertyName("saturday")]
        public OnCallDayTimeDto? Saturday { get; set; }

        [JsonPropertyName("sunday")]
        public OnCallDayTimeDto? Sunday { get; set; }
    }

    public class OnCallDayTimeDto
    {
        /// <summary>
        /// Opening and closing times stay as strings, so no time format is checked when reading.
        /// </summary>
        [JsonPropertyName("openTime")]
        public string? OpenTime { get; set; }

        [JsonPropertyName("closeTime")]
        public string? CloseTime { get; set; }
    }

    public class OnCallOrganizationDto
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("created")]
        public DateTime? Created { get; set; }

        /// <summary>
        /// A missing userCreation key reads as false.
        /// </summary>
        [JsonPropertyName("userCreation")]
        public bool UserCreation { get; set; }

        [JsonPropertyName("updated")]
        public DateTime? Updated { get; set; }

        // LogoURL is a URL; store as string to accept both URL and null.
        [JsonPropertyName("LogoURL")]
        public string? LogoURL { get; set; }

        [JsonPropertyName("_id")]
        public string? _id { get; set; }

        [JsonPropertyName("__v")]
        public int __v { get; set; }
    }

    public class OnCallPhoneNumberDto
    {
        [JsonPropertyName("label")]
        public string? Label { get; set; }

        [JsonPropertyName("number")]
        public string? Number { get; set; }

        [JsonPropertyName("note")]
        public string? Note { get; set; }

        [JsonPropertyName("_id")]
        public string? _id { get; set; }
    }

    /// <summary>
    /// With no members, any JSON object under address deserializes into an empty instance and its
    /// fields are dropped; a non-object value such as a string fails instead.
    /// </summary>
    public class OnCallAddressDto
    {
    }

    /// <summary>
    /// Like OnCallAddressDto, keeps none of the labels object's content.
    /// </summary>
    public class OnCallLabelsDto
    {
    }

    /// <summary>
    /// Directory is a list of these empty entries, so only the number of array items survives
    /// deserialization.
    /// </summary>
    public class OnCallDirectoryEntryDto
    {
    }

    /// <summary>
    /// Holds none of createdBy's content, while updatedBy on the data object is read as a plain
    /// string.
    /// </summary>
    public class OnCallCreatedByDto
    {
    }
}
