using System;
using System.Collections.Generic;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // servidor: host:puerto del servidor de aplicaciones; servicio: nombre del servicio.
        public ServiceWrapper(string servidor, string servicio)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            SerializadorTiposConocidos.Aplicar(factory.Endpoint);
            // The factory is not kept, so Channel is the only handle left to the connection.
            Channel = factory.CreateChannel();
        }
    }

    // Mono arma el DataContractSerializer de las operaciones sincronas sin sus KnownTypes,
    // y [ServiceKnownType(typeof(object[]))] no se aplica: este comportamiento se los pasa.
    public class SerializadorTiposConocidos : System.ServiceModel.Description.DataContractSerializerOperationBehavior
    {
        private System.ServiceModel.Description.OperationDescription operacion;

        public SerializadorTiposConocidos(System.ServiceModel.Description.OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        /// <summary>
        /// The knownTypes list WCF passes in is discarded; the operation's own KnownTypes list is
        /// used in its place.
        /// </summary>
        public override System.Runtime.Serialization.XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        public static void Aplicar(System.ServiceModel.Description.ServiceEndpoint endpoint)
        {
            foreach (System.ServiceModel.Description.OperationDescription operacion in endpoint.Contract.Operations)
            {
                // Removing the stock serializer behavior first leaves this replacement as the one
                // that builds each operation's serializer.
                operacion.Behaviors.Remove<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorTiposConocidos(operacion));
            }
        }
    }
}
