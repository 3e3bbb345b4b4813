// Stand-in for the game's Firestore database (the phone reaches it through the Google.Cloud.Firestore
// package): each collection is a folder under BLM21_CLOUD/firestore and each document a JSON file
// named by its id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace BLM21.Host
{
    internal static class CloudDatabase
    {
        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>
        /// The cloud folder: env BLM21_CLOUD, else the cloud folder in the app's data folder (the
        /// same folder the Firebase.Storage stand-in uploads to).
        /// </summary>
        internal static string Folder
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("BLM21_CLOUD");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(StandIns.DataFolder.Path, "cloud");
                return Path.GetFullPath(path);
            }
        }

        static string CollectionFolder(string collection)
        {
            if (string.IsNullOrEmpty(collection) || collection.IndexOfAny(new[] { '/', '\\' }) >= 0 || collection == "." || collection == "..")
                throw new ArgumentException("Invalid collection name: " + collection);
            return Path.Combine(Folder, "firestore", collection);
        }

        static string DocumentFile(string collection, string id)
        {
            if (string.IsNullOrEmpty(id) || id.IndexOfAny(new[] { '/', '\\' }) >= 0 || id == "." || id == "..")
                throw new ArgumentException("Invalid document id: " + id);
            return Path.Combine(CollectionFolder(collection), id + ".json");
        }

        /// <summary>
        /// Adds a document with a new id and gives the id. A dictionary's entries become the
        /// fields; any other object gives its public properties and fields.
        /// </summary>
        internal static string Add(string collection, object document)
        {
            var id = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(CollectionFolder(collection));
            File.WriteAllText(DocumentFile(collection, id), JsonSerializer.Serialize(ToFields(document), writeOptions));
            return id;
        }

        /// <summary>
        /// The documents of a collection in id order, each with its id and fields.
        /// </summary>
        internal static List<KeyValuePair<string, Dictionary<string, JsonElement>>> Documents(string collection)
        {
            var folder = CollectionFolder(collection);
            var documents = new List<KeyValuePair<string, Dictionary<string, JsonElement>>>();
            if (!Directory.Exists(folder))
                return documents;
            foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
                documents.Add(new KeyValuePair<string, Dictionary<string, JsonElement>>(Path.GetFileNameWithoutExtension(file), fields));
            }
            return documents;
        }

        /// <summary>
        /// Sets the given fields of an existing document. False when there is no such document.
        /// </summary>
        internal static bool Update(string collection, string id, IDictionary<string, object> updates)
        {
            var file = DocumentFile(collection, id);
            if (!File.Exists(file))
                return false;
            var fields = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
            foreach (var update in updates)
                fields[update.Key] = update.Value;
            File.WriteAllText(file, JsonSerializer.Serialize(fields, writeOptions));
            return true;
        }

        internal static void Delete(string collection, string id)
        {
            File.Delete(DocumentFile(collection, id));
        }

        /// <summary>
        /// A field read as text, as the phone's code gives it to the app; a missing field throws.
        /// </summary>
        internal static string Text(this Dictionary<string, JsonElement> fields, string name)
        {
            if (!fields.TryGetValue(name, out var value) || value.ValueKind == JsonValueKind.Null)
                throw new KeyNotFoundException("The document has no field \"" + name + "\"");
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        static Dictionary<string, object> ToFields(object document)
        {
            var fields = new Dictionary<string, object>();
            if (document is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                    fields[entry.Key.ToString()] = entry.Value;
                return fields;
            }
            var element = JsonSerializer.SerializeToElement(document, document.GetType(), writeOptions);
            if (element.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("A document must have fields: " + document.GetType());
            foreach (var property in element.EnumerateObject())
                fields[property.Name] = property.Value;
            return fields;
        }
    }
}
