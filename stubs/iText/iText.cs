// Stand-in for iText 7 (not served here): only the iText.* types and members PdfTemplateService calls,
// handing the work on to iTextSharp.LGPLv2.Core's PdfReader / PdfStamper / AcroFields.
using Sharp = iTextSharp.text.pdf;

namespace iText.Kernel.Pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly Sharp.PdfReader Inner;
        public PdfReader(string filename) => Inner = new Sharp.PdfReader(filename);
        public void Dispose() => Inner.Close();
    }

    public class PdfWriter : IDisposable
    {
        internal readonly Stream Output;
        public PdfWriter(Stream os) => Output = os;
        public void Dispose() { }
    }

    public class PdfDocument : IDisposable
    {
        internal readonly Sharp.PdfStamper Stamper;
        private bool _closed;

        public PdfDocument(PdfReader reader, PdfWriter writer) => Stamper = new Sharp.PdfStamper(reader.Inner, writer.Output);

        public void Close()
        {
            if (_closed) return;
            _closed = true;
            Stamper.Close();
        }

        public void Dispose() => Close();
    }
}

namespace iText.Forms
{
    using iText.Forms.Fields;
    using iText.Kernel.Pdf;

    public class PdfAcroForm
    {
        private readonly PdfDocument _document;
        private PdfAcroForm(PdfDocument document) => _document = document;

        // iTextSharp keeps an empty AcroFields when the template has none, so createIfNotExist is always met.
        public static PdfAcroForm GetAcroForm(PdfDocument document, bool createIfNotExist) => new(document);

        public IDictionary<string, PdfFormField> GetAllFormFields()
        {
            var fields = _document.Stamper.AcroFields;
            return fields.Fields.Keys.ToDictionary(name => name, name => new PdfFormField(fields, name));
        }

        /// <summary>
        /// In this stub FlattenFields only sets a flag and the fields are flattened when the
        /// stamper closes, whereas iText 7 flattens them during this call.
        /// </summary>
        public void FlattenFields() => _document.Stamper.FormFlattening = true;
    }
}

namespace iText.Forms.Fields
{
    public class PdfFormField
    {
        private readonly Sharp.AcroFields _fields;
        private readonly string _name;

        internal PdfFormField(Sharp.AcroFields fields, string name)
        {
            _fields = fields;
            _name = name;
        }

        public PdfFormField SetValue(string value)
        {
            _fields.SetField(_name, value);
            return this;
        }
    }
}
