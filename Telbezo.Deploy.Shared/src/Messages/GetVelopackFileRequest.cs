namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class GetVelopackFileRequest : Google.Protobuf.IMessage<GetVelopackFileRequest>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<GetVelopackFileRequest> _parser = new Google.Protobuf.MessageParser<GetVelopackFileRequest>(() => new GetVelopackFileRequest());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<GetVelopackFileRequest> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[31]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileRequest()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileRequest(GetVelopackFileRequest other) : this()
    {
        clientName_ = other.clientName_;
        fileName_ = other.fileName_;
        product_ = other.product_;
        alwaysAsUrl_ = other.alwaysAsUrl_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GetVelopackFileRequest Clone()
    {
        return new GetVelopackFileRequest(this);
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

    /// <summary>Field number for the "product" field.</summary>
    public const int ProductFieldNumber = 3;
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

    /// <summary>Field number for the "always_as_url" field.</summary>
    public const int AlwaysAsUrlFieldNumber = 4;
    private bool alwaysAsUrl_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AlwaysAsUrl
    {
        get { return alwaysAsUrl_; }
        set
        {
            alwaysAsUrl_ = value;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as GetVelopackFileRequest);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GetVelopackFileRequest other)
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
        if (Product != other.Product) return false;
        if (AlwaysAsUrl != other.AlwaysAsUrl) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
        if (FileName.Length != 0) hash ^= FileName.GetHashCode();
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified) hash ^= Product.GetHashCode();
        if (AlwaysAsUrl != false) hash ^= AlwaysAsUrl.GetHashCode();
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
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified)
        {
            output.WriteRawTag(24);
            output.WriteEnum((int) Product);
        }
        if (AlwaysAsUrl != false)
        {
            output.WriteRawTag(32);
            output.WriteBool(AlwaysAsUrl);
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
        if (Product != global::Telbezo.Deploy.Messages.VpkProduct.Unspecified)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int) Product);
        }
        if (AlwaysAsUrl != false)
        {
            size += 1 + 1;
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GetVelopackFileRequest other)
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
        if (other.AlwaysAsUrl != false)
        {
            AlwaysAsUrl = other.AlwaysAsUrl;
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
                case 24:
                {
                    Product = (global::Telbezo.Deploy.Messages.VpkProduct) input.ReadEnum();
                    break;
                }
                case 32:
                {
                    AlwaysAsUrl = input.ReadBool();
                    break;
                }
            }
        }
    }

}
