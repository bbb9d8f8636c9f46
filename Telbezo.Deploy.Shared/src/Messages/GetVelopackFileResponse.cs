namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed partial class GetVelopackFileResponse : Google.Protobuf.IMessage<GetVelopackFileResponse>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<GetVelopackFileResponse> _parser = new Google.Protobuf.MessageParser<GetVelopackFileResponse>(() => new GetVelopackFileResponse());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<GetVelopackFileResponse> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[32]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileResponse()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileResponse(GetVelopackFileResponse other) : this()
    {
        clientName_ = other.clientName_;
        fileName_ = other.fileName_;
        product_ = other.product_;
        switch (other.FileCase)
        {
            case FileOneofCase.Data:
                Data = other.Data;
                break;
            case FileOneofCase.DownloadUrl:
                DownloadUrl = other.DownloadUrl;
                break;
        }

        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileResponse Clone()
    {
        return new GetVelopackFileResponse(this);
    }

    /// <summary>Field number for the "client_name" field.</summary>
    public const int ClientNameFieldNumber = 1;
    private string clientName_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientName
    {
        get { return clientName_; }
        set
        {
            clientName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "file_name" field.</summary>
    public const int FileNameFieldNumber = 2;
    private string fileName_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FileName
    {
        get { return fileName_; }
        set
        {
            fileName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "data" field.</summary>
    public const int DataFieldNumber = 3;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.ByteString Data
    {
        get { return HasData ? (Google.Protobuf.ByteString) file_ : Google.Protobuf.ByteString.Empty; }
        set
        {
            file_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
            fileCase_ = FileOneofCase.Data;
        }
    }
    /// <summary>Gets whether the "data" field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasData
    {
        get { return fileCase_ == FileOneofCase.Data; }
    }
    /// <summary> Clears the value of the oneof if it's currently set to "data" </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearData()
    {
        if (HasData)
        {
            ClearFile();
        }
    }

    /// <summary>Field number for the "download_url" field.</summary>
    public const int DownloadUrlFieldNumber = 5;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DownloadUrl
    {
        get { return HasDownloadUrl ? (string) file_ : ""; }
        set
        {
            file_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
            fileCase_ = FileOneofCase.DownloadUrl;
        }
    }
    /// <summary>Gets whether the "download_url" field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasDownloadUrl
    {
        get { return fileCase_ == FileOneofCase.DownloadUrl; }
    }
    /// <summary> Clears the value of the oneof if it's currently set to "download_url" </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearDownloadUrl()
    {
        if (HasDownloadUrl)
        {
            ClearFile();
        }
    }

    /// <summary>Field number for the "product" field.</summary>
    public const int ProductFieldNumber = 4;
    private global::Telbezo.Deploy.Messages.VpkProduct product_ = global::Telbezo.Deploy.Messages.VpkProduct.Unspecified;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Telbezo.Deploy.Messages.VpkProduct Product
    {
        get { return product_; }
        set
        {
            product_ = value;
        }
    }

    private object file_;
    /// <summary>Enum of possible cases for the "file" oneof.</summary>
    public enum FileOneofCase
    {
        None = 0,
        Data = 3,
        DownloadUrl = 5,
    }
    private FileOneofCase fileCase_ = FileOneofCase.None;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FileOneofCase FileCase
    {
        get { return fileCase_; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearFile()
    {
        fileCase_ = FileOneofCase.None;
        file_ = null;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as GetVelopackFileResponse);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetVelopackFileResponse other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (ClientName != other.ClientName) return false;
        if (FileName != other.FileName) return false;
        if (Data != other.Data) return false;
        if (DownloadUrl != other.DownloadUrl) return false;
        if (Product != other.Product) return false;
        if (FileCase != other.FileCase) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (FileName.Length != 0) hash ^= FileName.GetHashCode();
        if (HasData) hash ^= Data.GetHashCode();
        if (HasDownloadUrl) hash ^= DownloadUrl.GetHashCode();
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified) hash ^= Product.GetHashCode();
        hash ^= (int) fileCase_;
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
        if (ClientName.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(ClientName);
        }
        if (FileName.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(FileName);
        }
        if (HasData)
        {
            output.WriteRawTag(26);
            output.WriteBytes(Data);
        }
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified)
        {
            output.WriteRawTag(32);
            output.WriteEnum((int) Product);
        }
        if (HasDownloadUrl)
        {
            output.WriteRawTag(42);
            output.WriteString(DownloadUrl);
        }
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (ClientName.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ClientName);
        }
        if (FileName.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(FileName);
        }
        if (HasData)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(Data);
        }
        if (HasDownloadUrl)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(DownloadUrl);
        }
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int) Product);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetVelopackFileResponse other)
    {
        if (other == null)
        {
            return;
        }
        if (other.ClientName.Length != 0)
        {
            ClientName = other.ClientName;
        }
        if (other.FileName.Length != 0)
        {
            FileName = other.FileName;
        }
        if (other.Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified)
        {
            Product = other.Product;
        }
        switch (other.FileCase)
        {
            case FileOneofCase.Data:
                Data = other.Data;
                break;
            case FileOneofCase.DownloadUrl:
                DownloadUrl = other.DownloadUrl;
                break;
        }

        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
        if ((tag & 7) == 4)
        {
            // Abort on any end group tag.
            return;
        }
        switch(tag)
        {
                default:
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10:
                {
                    ClientName = input.ReadString();
                    break;
                }
                case 18:
                {
                    FileName = input.ReadString();
                    break;
                }
                case 26:
                {
                    Data = input.ReadBytes();
                    break;
                }
                case 32:
                {
                    Product = (global::Telbezo.Deploy.Messages.VpkProduct) input.ReadEnum();
                    break;
                }
                case 42:
                {
                    DownloadUrl = input.ReadString();
                    break;
                }
            }
        }
    }

}
