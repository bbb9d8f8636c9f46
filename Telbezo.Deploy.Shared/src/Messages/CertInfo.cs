namespace Telbezo.Deploy.Messages;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class CertInfo : Google.Protobuf.IMessage<CertInfo>
    , Google.Protobuf.IBufferMessage
{
    private static readonly Google.Protobuf.MessageParser<CertInfo> _parser = new Google.Protobuf.MessageParser<CertInfo>(() => new CertInfo());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<CertInfo> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
    {
        get { return global::Telbezo.Deploy.Messages.DeployReflection.Descriptor.MessageTypes[1]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertInfo()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertInfo(CertInfo other) : this()
    {
        name_ = other.name_;
        thumb_ = other.thumb_;
        ipSans_ = other.ipSans_;
        dnsSans_ = other.dnsSans_;
        otherSans_ = other.otherSans_;
        uriSans_ = other.uriSans_;
        notBefore_ = other.notBefore_ != null ? other.notBefore_.Clone() : null;
        notAfter_ = other.notAfter_ != null ? other.notAfter_.Clone() : null;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertInfo Clone()
    {
        return new CertInfo(this);
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    private string name_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name
    {
        get { return name_; }
        set
        {
            name_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "thumb" field.</summary>
    public const int ThumbFieldNumber = 2;
    private string thumb_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Thumb
    {
        get { return thumb_; }
        set
        {
            thumb_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "ip_sans" field.</summary>
    public const int IpSansFieldNumber = 3;
    private string ipSans_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IpSans
    {
        get { return ipSans_; }
        set
        {
            ipSans_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "dns_sans" field.</summary>
    public const int DnsSansFieldNumber = 4;
    private string dnsSans_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DnsSans
    {
        get { return dnsSans_; }
        set
        {
            dnsSans_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "other_sans" field.</summary>
    public const int OtherSansFieldNumber = 5;
    private string otherSans_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string OtherSans
    {
        get { return otherSans_; }
        set
        {
            otherSans_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "uri_sans" field.</summary>
    public const int UriSansFieldNumber = 6;
    private string uriSans_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UriSans
    {
        get { return uriSans_; }
        set
        {
            uriSans_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "not_before" field.</summary>
    public const int NotBeforeFieldNumber = 7;
    private global::Google.Protobuf.WellKnownTypes.Timestamp notBefore_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp NotBefore
    {
        get { return notBefore_; }
        set
        {
            notBefore_ = value;
        }
    }

    /// <summary>Field number for the "not_after" field.</summary>
    public const int NotAfterFieldNumber = 8;
    private global::Google.Protobuf.WellKnownTypes.Timestamp notAfter_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp NotAfter
    {
        get { return notAfter_; }
        set
        {
            notAfter_ = value;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as CertInfo);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CertInfo other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Name != other.Name) return false;
        if (Thumb != other.Thumb) return false;
        if (IpSans != other.IpSans) return false;
        if (DnsSans != other.DnsSans) return false;
        if (OtherSans != other.OtherSans) return false;
        if (UriSans != other.UriSans) return false;
        if (!object.Equals(NotBefore, other.NotBefore)) return false;
        if (!object.Equals(NotAfter, other.NotAfter)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (Name.Length != 0) hash ^= Name.GetHashCode();
        if (Thumb.Length != 0) hash ^= Thumb.GetHashCode();
        if (IpSans.Length != 0) hash ^= IpSans.GetHashCode();
        if (DnsSans.Length != 0) hash ^= DnsSans.GetHashCode();
        if (OtherSans.Length != 0) hash ^= OtherSans.GetHashCode();
        if (UriSans.Length != 0) hash ^= UriSans.GetHashCode();
        if (notBefore_ != null) hash ^= NotBefore.GetHashCode();
        if (notAfter_ != null) hash ^= NotAfter.GetHashCode();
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
        if (Name.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(Name);
        }
        if (Thumb.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Thumb);
        }
        if (IpSans.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(IpSans);
        }
        if (DnsSans.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(DnsSans);
        }
        if (OtherSans.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteString(OtherSans);
        }
        if (UriSans.Length != 0)
        {
            output.WriteRawTag(50);
            output.WriteString(UriSans);
        }
        if (notBefore_ != null)
        {
            output.WriteRawTag(58);
            output.WriteMessage(NotBefore);
        }
        if (notAfter_ != null)
        {
            output.WriteRawTag(66);
            output.WriteMessage(NotAfter);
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
        if (Name.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Name);
        }
        if (Thumb.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Thumb);
        }
        if (IpSans.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(IpSans);
        }
        if (DnsSans.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(DnsSans);
        }
        if (OtherSans.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(OtherSans);
        }
        if (UriSans.Length != 0)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(UriSans);
        }
        if (notBefore_ != null)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(NotBefore);
        }
        if (notAfter_ != null)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(NotAfter);
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CertInfo other)
    {
        if (other == null)
        {
            return;
        }
        if (other.Name.Length != 0)
        {
            Name = other.Name;
        }
        if (other.Thumb.Length != 0)
        {
            Thumb = other.Thumb;
        }
        if (other.IpSans.Length != 0)
        {
            IpSans = other.IpSans;
        }
        if (other.DnsSans.Length != 0)
        {
            DnsSans = other.DnsSans;
        }
        if (other.OtherSans.Length != 0)
        {
            OtherSans = other.OtherSans;
        }
        if (other.UriSans.Length != 0)
        {
            UriSans = other.UriSans;
        }
        if (other.notBefore_ != null)
        {
            if (notBefore_ == null)
            {
                NotBefore = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            NotBefore.MergeFrom(other.NotBefore);
        }
        if (other.notAfter_ != null)
        {
            if (notAfter_ == null)
            {
                NotAfter = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            NotAfter.MergeFrom(other.NotAfter);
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
                    Name = input.ReadString();
                    break;
                }
                case 18:
                {
                    Thumb = input.ReadString();
                    break;
                }
                case 26:
                {
                    IpSans = input.ReadString();
                    break;
                }
                case 34:
                {
                    DnsSans = input.ReadString();
                    break;
                }
                case 42:
                {
                    OtherSans = input.ReadString();
                    break;
                }
                case 50:
                {
                    UriSans = input.ReadString();
                    break;
                }
                case 58:
                {
                    if (notBefore_ == null)
                    {
                        NotBefore = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(NotBefore);
                    break;
                }
                case 66:
                {
                    if (notAfter_ == null)
                    {
                        NotAfter = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(NotAfter);
                    break;
                }
            }
        }
    }

}
