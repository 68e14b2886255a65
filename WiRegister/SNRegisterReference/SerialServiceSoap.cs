using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Data;

namespace WiRegister.SNRegisterReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SNRegisterReference.SerialServiceSoap")]
    public interface SerialServiceSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateSerial", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int CreateSerial(string partnerID, string versionID, string applicantID, int applyCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateSerial", ReplyAction="*")]
        System.Threading.Tasks.Task<int> CreateSerialAsync(string partnerID, string versionID, string applicantID, int applyCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetSerialInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Data.DataSet GetSerialInfo(string partnerID, string versionID, string applicantID, int status, int activeCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetSerialInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataSet> GetSerialInfoAsync(string partnerID, string versionID, string applicantID, int status, int activeCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerPassphrase", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetServerPassphrase(string projectName, string appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerPassphrase", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetServerPassphraseAsync(string projectName, string appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemoteRegisterApp", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string RemoteRegisterApp(string validateContent, string encryptContent, string projectName, string appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemoteRegisterApp", ReplyAction="*")]
        System.Threading.Tasks.Task<string> RemoteRegisterAppAsync(string validateContent, string encryptContent, string projectName, string appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemoteUnregisterApp", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool RemoteUnregisterApp(string validateContent, string projectName, string appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemoteUnregisterApp", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> RemoteUnregisterAppAsync(string validateContent, string projectName, string appVersion);
    }
}
