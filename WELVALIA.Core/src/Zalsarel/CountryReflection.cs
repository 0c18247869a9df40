#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel {

  /// <summary>Holder for reflection information generated from zalsarel/country.proto</summary>
  public static partial class CountryReflection {
    #region Descriptor
    /// <summary>File descriptor for zalsarel/country.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter does no work of its own. C# runs the static constructor before the first access
      // to any static member, so a caller never sees this field unassigned. If that constructor
      // throws, this access and every later one throw TypeInitializationException, and the
      // descriptor cannot be rebuilt in the same application domain.
      get { return descriptor; }
    }
    /// <summary>
    /// Only the static constructor assigns this field, and it does so once. Holding the built
    /// descriptor here means the Base64 decoding and descriptor parsing happen a single time,
    /// however often Descriptor is read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this type initializer at most once and makes other threads wait until it
    /// finishes, so no lock is needed around building the descriptor. Its steps depend on order:
    /// the bytes must be decoded before FromGeneratedCode can read them, and the field is set only
    /// after the whole build succeeds.
    /// </summary>
    static CountryReflection() {
      // string.Concat joins the fragments in source order into one Base64 string, and
      // Convert.FromBase64String turns it into the bytes of a serialized FileDescriptorProto. Each
      // fragment must stay unchanged and in its place. A bad character or a wrong length makes
      // Convert throw FormatException. Bytes that decode but no longer form a valid descriptor
      // fail later, inside FromGeneratedCode. Either failure surfaces as a
      // TypeInitializationException on first use of this class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJlZGYyL2NvdW50cnkucHJvdG8SBGVkZjIisDIKB0NvdW50cnkivRAKBENv",
            "ZGUSDgoKRU1QVFlfQ09ERRAAEgYKAlNLEAESBgoCQUYQAhIGCgJBWBADEgYK",
            "AkFMEAQSBgoCRFoQBRIGCgJBUxAGEgYKAkFEEAcSBgoCQU8QCBIGCgJBSRAJ",
            "EgYKAkFREAoSBgoCQUcQCxIGCgJBUhAMEgYKAkFNEA0SBgoCQVcQDhIGCgJB",
            "VRAPEgYKAkFUEBASBgoCQVoQERIGCgJCUxASEgYKAkJIEBMSBgoCQkQQFBIG",
            "CgJCQhAVEgYKAkJZEBYSBgoCQkUQFxIGCgJCWhAYEgYKAkJKEBkSBgoCQk0Q",
            "GhIGCgJCVBAbEgYKAkJPEBwSBgoCQkEQHRIGCgJCVxAeEgYKAkJWEB8SBgoC",
            "QlIQIBIGCgJJTxAhEgYKAkJOECISBgoCQkcQIxIGCgJCRhAkEgYKAkJJECUS",
            "BgoCS0gQJhIGCgJDTRAnEgYKAkNBECgSBgoCQ1YQKRIGCgJLWRAqEgYKAkNG",
            "ECsSBgoCVEQQLBIGCgJDTBAtEgYKAkNOEC4SBgoCQ1gQLxIGCgJDQxAwEgYK",
            "AkNPEDESBgoCS00QMhIGCgJDRxAzEgYKAkNEEDQSBgoCQ0sQNRIGCgJDUhA2",
            "EgYKAkNJEDcSBgoCSFIQOBIGCgJDVRA5EgYKAkNZEDoSBgoCQ1oQOxIGCgJE",
            "SxA8EgYKAkRKED0SBgoCRE0QPhIGCgJETxA/EgYKAkVDEEASBgoCRUcQQRIG",
            "CgJTVhBCEgYKAkdREEMSBgoCRVIQRBIGCgJFRRBFEgYKAkVUEEYSBgoCRksQ",
            "RxIGCgJGTxBIEgYKAkZKEEkSBgoCRkkQShIGCgJGUhBLEgYKAkdGEEwSBgoC",
            "UEYQTRIGCgJURhBOEgYKAkdBEE8SBgoCR00QUBIGCgJHRRBREgYKAkRFEFIS",
            "BgoCR0gQUxIGCgJHSRBUEgYKAkdSEFUSBgoCR0wQVhIGCgJHRBBXEgYKAkdQ",
            "EFgSBgoCR1UQWRIGCgJHVBBaEgYKAkdHEFsSBgoCR04QXBIGCgJHVxBdEgYK",
            "AkdZEF4SBgoCSFQQXxIGCgJITRBgEgYKAlZBEGESBgoCSE4QYhIGCgJISxBj",
            "EgYKAkhVEGQSBgoCSVMQZRIGCgJJThBmEgYKAklEEGcSBgoCSVIQaBIGCgJJ",
            "URBpEgYKAklFEGoSBgoCSU0QaxIGCgJJTBBsEgYKAklUEG0SBgoCSk0QbhIG",
            "CgJKUBBvEgYKAkpFEHASBgoCSk8QcRIGCgJLWhByEgYKAktFEHMSBgoCS0kQ",
            "dBIGCgJLUBB1EgYKAktSEHYSBgoCS1cQdxIGCgJLRxB4EgYKAkxBEHkSBgoC",
            "TFYQehIGCgJMQhB7EgYKAkxTEHwSBgoCTFIQfRIGCgJMWRB+EgYKAkxJEH8S",
            "BwoCTFQQgAESBwoCTFUQgQESBwoCTU8QggESBwoCTUsQgwESBwoCTUcQhAES",
            "BwoCTVcQhQESBwoCTVkQhgESBwoCTVYQhwESBwoCTUwQiAESBwoCTVQQiQES",
            "BwoCTUgQigESBwoCTVEQiwESBwoCTVIQjAESBwoCTVUQjQESBwoCWVQQjgES",
            "BwoCTVgQjwESBwoCRk0QkAESBwoCTUQQkQESBwoCTUMQkgESBwoCTU4QkwES",
            "BwoCTUUQlAESBwoCTVMQlQESBwoCTUEQlgESBwoCTVoQlwESBwoCTU0QmAES",
            "BwoCTkEQmQESBwoCTlIQmgESBwoCTlAQmwESBwoCTkwQnAESBwoCQU4QnQES",
            "BwoCTkMQngESBwoCTloQnwESBwoCTkkQoAESBwoCTkUQoQESBwoCTkcQogES",
            "BwoCTlUQowESBwoCTkYQpAESBwoCTVAQpQESBwoCTk8QpgESBwoCT00QpwES",
            "BwoCUEsQqAESBwoCUFcQqQESBwoCUFMQqgESBwoCUEEQqwESBwoCUEcQrAES",
            "BwoCUFkQrQESBwoCUEUQrgESBwoCUEgQrwESBwoCUE4QsAESBwoCUEwQsQES",
            "BwoCUFQQsgESBwoCUFIQswESBwoCUUEQtAESBwoCUkUQtQESBwoCUk8QtgES",
            "BwoCUlUQtwESBwoCUlcQuAESBwoCQkwQuQESBwoCU0gQugESBwoCS04QuwES",
            "BwoCTEMQvAESBwoCTUYQvQESBwoCUE0QvgESBwoCVkMQvwESBwoCV1MQwAES",
            "BwoCU00QwQESBwoCU1QQwgESBwoCU0EQwwESBwoCU04QxAESBwoCUlMQxQES",
            "BwoCU0MQxgESBwoCU0wQxwESBwoCU0cQyAESBwoCU0kQyQESBwoCU0IQygES",
            "BwoCU08QywESBwoCWkEQzAESBwoCR1MQzQESBwoCRVMQzgESBwoCTEsQzwES",
            "BwoCU0QQ0AESBwoCU1IQ0QESBwoCU0oQ0gESBwoCU1oQ0wESBwoCU0UQ1AES",
            "BwoCQ0gQ1QESBwoCU1kQ1gESBwoCVFcQ1wESBwoCVEoQ2AESBwoCVFoQ2QES",
            "BwoCVEgQ2gESBwoCVEwQ2wESBwoCVEcQ3AESBwoCVEsQ3QESBwoCVE8Q3gES",
            "BwoCVFQQ3wESBwoCVE4Q4AESBwoCVFIQ4QESBwoCVE0Q4gESBwoCVEMQ4wES",
            "BwoCVFYQ5AESBwoCVUcQ5QESBwoCVUEQ5gESBwoCQUUQ5wESBwoCR0IQ6AES",
            "BwoCVVMQ6QESBwoCVU0Q6gESBwoCVVkQ6wESBwoCVVoQ7AESBwoCVlUQ7QES",
            "BwoCVkUQ7gESBwoCVk4Q7wESBwoCVkcQ8AESBwoCVkkQ8QESBwoCV0YQ8gES",
            "BwoCRUgQ8wESBwoCWUUQ9AESBwoCWk0Q9QESBwoCWlcQ9gEi5CEKBE5hbWUS",
            "CQoFRU1QVFkQABIMCghTbG92YWtpYRABEg8KC0FmZ2hhbmlzdGFuEAISEQoN",
            "QWxhbmRfSXNsYW5kcxADEgsKB0FsYmFuaWEQBBILCgdBbGdlcmlhEAUSEgoO",
            "QW1lcmljYW5fU2Ftb2EQBhILCgdBbmRvcnJhEAcSCgoGQW5nb2xhEAgSDAoI",
            "QW5ndWlsbGEQCRIOCgpBbnRhcmN0aWNhEAoSFwoTQW50aWd1YV9hbmRfQmFy",
            "YnVkYRALEg0KCUFyZ2VudGluYRAMEgsKB0FybWVuaWEQDRIJCgVBcnViYRAO",
            "Eg0KCUF1c3RyYWxpYRAPEgsKB0F1c3RyaWEQEBIOCgpBemVyYmFpamFuEBES",
            "CwoHQmFoYW1hcxASEgsKB0JhaHJhaW4QExIOCgpCYW5nbGFkZXNoEBQSDAoI",
            "QmFyYmFkb3MQFRILCgdCZWxhcnVzEBYSCwoHQmVsZ2l1bRAXEgoKBkJlbGl6",
            "ZRAYEgkKBUJlbmluEBkSCwoHQmVybXVkYRAaEgoKBkJodXRhbhAbEgsKB0Jv",
            "bGl2aWEQHBIaChZCb3NuaWFfYW5kX0hlcnplZ292aW5hEB0SDAoIQm90c3dh",
            "bmEQHhIRCg1Cb3V2ZXRfSXNsYW5kEB8SCgoGQnJhemlsECASIgoeQnJpdGlz",
            "aF9JbmRpYW5fT2NlYW5fVGVycml0b3J5ECESFQoRQnJ1bmVpX0RhcnVzc2Fs",
            "YW0QIhIMCghCdWxnYXJpYRAjEhAKDEJ1cmtpbmFfRmFzbxAkEgsKB0J1cnVu",
            "ZGkQJRIMCghDYW1ib2RpYRAmEgwKCENhbWVyb29uECcSCgoGQ2FuYWRhECgS",
            "DgoKQ2FwZV9WZXJkZRApEhIKDkNheW1hbl9Jc2xhbmRzECoSHAoYQ2VudHJh",
            "bF9BZnJpY2FuX1JlcHVibGljECsSCAoEQ2hhZBAsEgkKBUNoaWxlEC0SCQoF",
            "Q2hpbmEQLhIUChBDaHJpc3RtYXNfSXNsYW5kEC8SGQoVQ29jb3NfS2VlbGlu",
            "Z19Jc2xhbmRzEDASDAoIQ29sb21iaWEQMRILCgdDb21vcm9zEDISCQoFQ29u",
            "Z28QMxIoCiRDb25nb190aGVfRGVtb2NyYXRpY19SZXB1YmxpY19vZl90aGUQ",
            "NBIQCgxDb29rX0lzbGFuZHMQNRIOCgpDb3N0YV9SaWNhEDYSEQoNQ290ZV9k",
            "X0l2b2lyZRA3EgsKB0Nyb2F0aWEQOBIICgRDdWJhEDkSCgoGQ3lwcnVzEDoS",
            "EgoOQ3plY2hfUmVwdWJsaWMQOxILCgdEZW5tYXJrEDwSDAoIRGppYm91dGkQ",
            "PRIMCghEb21pbmljYRA+EhYKEkRvbWluaWNhbl9SZXB1YmxpYxA/EgsKB0Vj",
            "dWFkb3IQQBIJCgVFZ3lwdBBBEg8KC0VsX1NhbHZhZG9yEEISFQoRRXF1YXRv",
            "cmlhbF9HdWluZWEQQxILCgdFcml0cmVhEEQSCwoHRXN0b25pYRBFEgwKCEV0",
            "aGlvcGlhEEYSHgoaRmFsa2xhbmRfSXNsYW5kc19NYWx2aW5hc18QRxIRCg1G",
            "YXJvZV9Jc2xhbmRzEEgSCAoERmlqaRBJEgsKB0ZpbmxhbmQQShIKCgZGcmFu",
            "Y2UQSxIRCg1GcmVuY2hfR3VpYW5hEEwSFAoQRnJlbmNoX1BvbHluZXNpYRBN",
            "Eh8KG0ZyZW5jaF9Tb3V0aGVybl9UZXJyaXRvcmllcxBOEgkKBUdhYm9uEE8S",
            "CgoGR2FtYmlhEFASCwoHR2VvcmdpYRBREgsKB0dlcm1hbnkQUhIJCgVHaGFu",
            "YRBTEg0KCUdpYnJhbHRhchBUEgoKBkdyZWVjZRBVEg0KCUdyZWVubGFuZBBW",
            "EgsKB0dyZW5hZGEQVxIOCgpHdWFkZWxvdXBlEFgSCAoER3VhbRBZEg0KCUd1",
            "YXRlbWFsYRBaEgwKCEd1ZXJuc2V5EFsSCgoGR3VpbmVhEFwSEQoNR3VpbmVh",
            "X0Jpc3NhdRBdEgoKBkd1eWFuYRBeEgkKBUhhaXRpEF8SJQohSGVhcmRfSXNs",
            "YW5kX2FuZF9NY0RvbmFsZF9Jc2xhbmRzEGASIAocSG9seV9TZWVfVmF0aWNh",
            "bl9DaXR5X1N0YXRlXxBhEgwKCEhvbmR1cmFzEGISDQoJSG9uZ19Lb25nEGMS",
            "CwoHSHVuZ2FyeRBkEgsKB0ljZWxhbmQQZRIJCgVJbmRpYRBmEg0KCUluZG9u",
            "ZXNpYRBnEhwKGElyYW5fSXNsYW1pY19SZXB1YmxpY19vZhBoEggKBElyYXEQ",
            "aRILCgdJcmVsYW5kEGoSDwoLSXNsZV9vZl9NYW4QaxIKCgZJc3JhZWwQbBIJ",
            "CgVJdGFseRBtEgsKB0phbWFpY2EQbhIJCgVKYXBhbhBvEgoKBkplcnNleRBw",
            "EgoKBkpvcmRhbhBxEg4KCkthemFraHN0YW4QchIJCgVLZW55YRBzEgwKCEtp",
            "cmliYXRpEHQSKQolS29yZWFfRGVtb2NyYXRpY19QZW9wbGVfc19SZXB1Ymxp",
            "Y19vZhB1EhUKEUtvcmVhX1JlcHVibGljX29mEHYSCgoGS3V3YWl0EHcSDgoK",
            "S3lyZ3l6c3RhbhB4EiQKIExhb19QZW9wbGVfc19EZW1vY3JhdGljX1JlcHVi",
            "bGljEHkSCgoGTGF0dmlhEHoSCwoHTGViYW5vbhB7EgsKB0xlc290aG8QfBIL",
            "CgdMaWJlcmlhEH0SGgoWTGlieWFuX0FyYWJfSmFtYWhpcml5YRB+EhEKDUxp",
            "ZWNodGVuc3RlaW4QfxIOCglMaXRodWFuaWEQgAESDwoKTHV4ZW1ib3VyZxCB",
            "ARIKCgVNYWNhbxCCARIuCilNYWNlZG9uaWFfdGhlX0Zvcm1lcl9ZdWdvc2xh",
            "dl9SZXB1YmxpY19vZhCDARIPCgpNYWRhZ2FzY2FyEIQBEgsKBk1hbGF3aRCF",
            "ARINCghNYWxheXNpYRCGARINCghNYWxkaXZlcxCHARIJCgRNYWxpEIgBEgoK",
            "BU1hbHRhEIkBEhUKEE1hcnNoYWxsX0lzbGFuZHMQigESDwoKTWFydGluaXF1",
            "ZRCLARIPCgpNYXVyaXRhbmlhEIwBEg4KCU1hdXJpdGl1cxCNARIMCgdNYXlv",
            "dHRlEI4BEgsKBk1leGljbxCPARIjCh5NaWNyb25lc2lhX0ZlZGVyYXRlZF9T",
            "dGF0ZXNfb2YQkAESGAoTTW9sZG92YV9SZXB1YmxpY19vZhCRARILCgZNb25h",
            "Y28QkgESDQoITW9uZ29saWEQkwESDwoKTW9udGVuZWdybxCUARIPCgpNb250",
            "c2VycmF0EJUBEgwKB01vcm9jY28QlgESDwoKTW96YW1iaXF1ZRCXARIMCgdN",
            "eWFubWFyEJgBEgwKB05hbWliaWEQmQESCgoFTmF1cnUQmgESCgoFTmVwYWwQ",
            "mwESEAoLTmV0aGVybGFuZHMQnAESGQoUTmV0aGVybGFuZHNfQW50aWxsZXMQ",
            "nQESEgoNTmV3X0NhbGVkb25pYRCeARIQCgtOZXdfWmVhbGFuZBCfARIOCglO",
            "aWNhcmFndWEQoAESCgoFTmlnZXIQoQESDAoHTmlnZXJpYRCiARIJCgROaXVl",
            "EKMBEhMKDk5vcmZvbGtfSXNsYW5kEKQBEh0KGE5vcnRoZXJuX01hcmlhbmFf",
            "SXNsYW5kcxClARILCgZOb3J3YXkQpgESCQoET21hbhCnARINCghQYWtpc3Rh",
            "bhCoARIKCgVQYWxhdRCpARIjCh5QYWxlc3Rpbmlhbl9UZXJyaXRvcnlfT2Nj",
            "dXBpZWQQqgESCwoGUGFuYW1hEKsBEhUKEFBhcHVhX05ld19HdWluZWEQrAES",
            "DQoIUGFyYWd1YXkQrQESCQoEUGVydRCuARIQCgtQaGlsaXBwaW5lcxCvARIN",
            "CghQaXRjYWlybhCwARILCgZQb2xhbmQQsQESDQoIUG9ydHVnYWwQsgESEAoL",
            "UHVlcnRvX1JpY28QswESCgoFUWF0YXIQtAESDAoHUmV1bmlvbhC1ARIMCgdS",
            "b21hbmlhELYBEh8KGlJ1c3NpYV9SdXNzaWFuX0ZlZGVyYXRpb25fELcBEgsK",
            "BlJ3YW5kYRC4ARIVChBTYWludF9CYXJ0aGVsZW15ELkBEhEKDFNhaW50X0hl",
            "bGVuYRC6ARIaChVTYWludF9LaXR0c19hbmRfTmV2aXMQuwESEAoLU2FpbnRf",
            "THVjaWEQvAESHgoZU2FpbnRfTWFydGluX0ZyZW5jaF9wYXJ0XxC9ARIeChlT",
            "YWludF9QaWVycmVfYW5kX01pcXVlbG9uEL4BEiUKIFNhaW50X1ZpbmNlbnRf",
            "YW5kX3RoZV9HcmVuYWRpbmVzEL8BEgoKBVNhbW9hEMABEg8KClNhbl9NYXJp",
            "bm8QwQESGgoVU2FvX1RvbWVfYW5kX1ByaW5jaXBlEMIBEhEKDFNhdWRpX0Fy",
            "YWJpYRDDARIMCgdTZW5lZ2FsEMQBEgsKBlNlcmJpYRDFARIPCgpTZXljaGVs",
            "bGVzEMYBEhEKDFNpZXJyYV9MZW9uZRDHARIOCglTaW5nYXBvcmUQyAESDQoI",
            "U2xvdmVuaWEQyQESFAoPU29sb21vbl9Jc2xhbmRzEMoBEgwKB1NvbWFsaWEQ",
            "ywESEQoMU291dGhfQWZyaWNhEMwBEjEKLFNvdXRoX0dlb3JnaWFfYW5kX3Ro",
            "ZV9Tb3V0aF9TYW5kd2ljaF9Jc2xhbmRzEM0BEgoKBVNwYWluEM4BEg4KCVNy",
            "aV9MYW5rYRDPARIKCgVTdWRhbhDQARINCghTdXJpbmFtZRDRARIbChZTdmFs",
            "YmFyZF9hbmRfSmFuX01heWVuENIBEg4KCVN3YXppbGFuZBDTARILCgZTd2Vk",
            "ZW4Q1AESEAoLU3dpdHplcmxhbmQQ1QESGQoUU3lyaWFuX0FyYWJfUmVwdWJs",
            "aWMQ1gESHQoYVGFpd2FuX1Byb3ZpbmNlX29mX0NoaW5hENcBEg8KClRhamlr",
            "aXN0YW4Q2AESIAobVGFuemFuaWFfVW5pdGVkX1JlcHVibGljX29mENkBEg0K",
            "CFRoYWlsYW5kENoBEhAKC1RpbW9yX0xlc3RlENsBEgkKBFRvZ28Q3AESDAoH",
            "VG9rZWxhdRDdARIKCgVUb25nYRDeARIYChNUcmluaWRhZF9hbmRfVG9iYWdv",
            "EN8BEgwKB1R1bmlzaWEQ4AESCwoGVHVya2V5EOEBEhEKDFR1cmttZW5pc3Rh",
            "bhDiARIdChhUdXJrc19hbmRfQ2FpY29zX0lzbGFuZHMQ4wESCwoGVHV2YWx1",
            "EOQBEgsKBlVnYW5kYRDlARIMCgdVa3JhaW5lEOYBEhkKFFVuaXRlZF9BcmFi",
            "X0VtaXJhdGVzEOcBEhMKDlVuaXRlZF9LaW5nZG9tEOgBEhIKDVVuaXRlZF9T",
            "dGF0ZXMQ6QESKQokVW5pdGVkX1N0YXRlc19NaW5vcl9PdXRseWluZ19Jc2xh",
            "bmRzEOoBEgwKB1VydWd1YXkQ6wESDwoKVXpiZWtpc3RhbhDsARIMCgdWYW51",
            "YXR1EO0BEg4KCVZlbmV6dWVsYRDuARINCghWaWV0X05hbRDvARIbChZWaXJn",
            "aW5fSXNsYW5kc19Ccml0aXNoEPABEhgKE1Zpcmdpbl9Jc2xhbmRzX1VfU18Q",
            "8QESFgoRV2FsbGlzX2FuZF9GdXR1bmEQ8gESEwoOV2VzdGVybl9TYWhhcmEQ",
            "8wESCgoFWWVtZW4Q9AESCwoGWmFtYmlhEPUBEg0KCFppbWJhYndlEPYBKlcK",
            "BlJlZ2lvbhILCgdERUZBVUxUEAASDAoIRVVfTk9SQU0QARIKCgZBRlJJQ0EQ",
            "AhIJCgVMQVRBTRADEg4KCkFVX09DRUFOSUEQBBILCgdNRV9BUEFDEAVCJAoS",
            "c2VydmljZXMuZXNldC5lZGYyQgxDb3VudHJ5UHJvdG9QAWIGcHJvdG8z"));
      // The empty FileDescriptor array says this schema imports no other schema files, so none
      // have to be built first. The outer GeneratedClrTypeInfo lists Region as the only top-level
      // enum and Country as the only top-level message. For Country, the parser is passed along,
      // and both the property-name and oneof-name arguments are null, so no fields or oneofs are
      // bound to properties. Its nested enums are given in the order Code, then Name. The protobuf
      // runtime pairs these CLR types with the declarations in the descriptor bytes by position,
      // so adding, removing or reordering enums or messages in the schema needs the same change in
      // these arrays. A mismatch stops descriptor construction.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Zalsarel.Region), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Country), global::Zalsarel.Country.Parser, null, null, new[]{ typeof(global::Zalsarel.Country.Types.Code), typeof(global::Zalsarel.Country.Types.Name) }, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
