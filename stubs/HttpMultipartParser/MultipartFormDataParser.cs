// Stand-in for the HttpMultipartParser library, which this NuGet source does not serve: the parser
// members that CommonTypes.ResourceExecutorZenvalorLib calls, reading with MultipartReader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace HttpMultipartParser
{
    /// <summary>
    /// Splits a multipart/form-data body into its fields and files. The boundary is taken from
    /// the body's first line ("--boundary").
    /// </summary>
    public class MultipartFormDataParser
    {
        public List<ParameterPart> Parameters { get; } = new List<ParameterPart>();

        public List<FilePart> Files { get; } = new List<FilePart>();

        public MultipartFormDataParser(Stream stream, Encoding encoding)
        {
            var body = new MemoryStream();
            stream.CopyTo(body);
            var bytes = body.ToArray();
            var lineEnd = Array.IndexOf(bytes, (byte)'\n');
            var firstLine = encoding.GetString(bytes, 0, lineEnd < 0 ? bytes.Length : lineEnd).TrimEnd('\r');
            if (!firstLine.StartsWith("--"))
                throw new InvalidDataException("The multipart body does not start with a boundary line.");

            var reader = new MultipartReader(firstLine.Substring(2), new MemoryStream(bytes));
            MultipartSection section;
            while ((section = reader.ReadNextSectionAsync().GetAwaiter().GetResult()) != null)
            {
                if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition))
                    continue;
                var data = new MemoryStream();
                section.Body.CopyTo(data);
                data.Position = 0;
                var name = disposition.Name.Value?.Trim('"');
                var fileName = disposition.FileName.Value;
                if (fileName == null)
                {
                    Parameters.Add(new ParameterPart(name, encoding.GetString(data.ToArray())));
                    continue;
                }
                Files.Add(new FilePart(name, fileName.Trim('"'), data, section.ContentType ?? "text/plain"));
            }
        }
    }

    public class ParameterPart
    {
        public string Name { get; }

        public string Data { get; }

        public ParameterPart(string name, string data)
        {
            Name = name;
            Data = data;
        }
    }

    public class FilePart
    {
        public string Name { get; }

        public string FileName { get; }

        public Stream Data { get; }

        public string ContentType { get; }

        public FilePart(string name, string fileName, Stream data, string contentType)
        {
            Name = name;
            FileName = fileName;
            Data = data;
            ContentType = contentType;
        }
    }
}
