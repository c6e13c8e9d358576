/*
 * Converts stored personal message rows into message resources and handles creating, updating and
 * deleting them, scoped to the logged-in employee. On read, GetQuery picks a row set owned by the
 * current employee. MessageEntityQuery then sorts it by SentAt, joins sender, recipient and owner
 * from an employee query, and decrypts subject and content. An internal message is saved as two
 * rows with the same SentAt: one owned by the sender and one owned by the recipient. An email
 * message is sent over SMTP and never stored. A status change on an inquiry is copied to its
 * partner row, while a delete removes only the caller's own row.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Component.Organization;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Net.Mail;
using System.Net;
using System.Collections;
using PRITANEX.License;
using PRITANEX.Shared.Crypto;

namespace LanvoTo.WebTime.Bocif
{
    public class MessageEntityHandler : ManagedEntityHandler<Entities.Message, Message, IdentifierResourceFilter>
    {
        /// <summary>
        /// One SimpleAES instance encrypts text in CreateEntity and is handed to each
        /// MessageEntityQuery, so the same service decrypts what it wrote.
        /// </summary>
        SimpleAES _cryptoService;

        public MessageEntityHandler()
        {
            _cryptoService = new SimpleAES();

            // LoadById yields null through FirstOrNull when no row has the id.
            Loader = new EntityLoader
                {
                    LoadById = id => QueryContext.Entities.Message.Load(o => o.Id == id).FirstOrNull()    
                };

            GetIdentifiers = e => e.MessageId.ToIdentifierArray();

        }
        

        /// <summary>
        /// Query and EmployeeEntityQuery must both be set before results are enumerated; GetQuery
        /// sets both.
        /// </summary>
        public class MessageEntityQuery : EntityQuery
        {
            SimpleAES _cryptoService;

            public IEnumerable<Entities.Message> Query { get; set; }
            public EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeEntityQuery { get; set; }

            public MessageEntityQuery(SimpleAES cryptoService)
            {
                _cryptoService = cryptoService;
            }

            protected override IEnumerable<KeyValuePair<Entities.Message, Message>> GetResultsInternal()
            {
                // Rows are returned oldest first, so a message sent at 09:00 comes before one sent
                // at 10:30.
                var messages = Query.OrderBy((a, b) => a.SentAt.CompareTo(b.SentAt)).ToList();
                // Employees are indexed by Id, and a lookup of a key the index lacks returns null,
                // which drives the placeholder cases below.
                var indexedEmployees = EmployeeEntityQuery.GetIndexedDistinctResultsOrNull(i => i.Id);

                foreach (var message in messages)
                {

                    // A message with no FromEmployeeId is looked up under -1, so it falls into a
                    // placeholder branch unless the index holds that key.
                    var from = indexedEmployees.GetValueOrNull(message.FromEmployeeId.HasValue ? message.FromEmployeeId.Value : -1);
                    var to = indexedEmployees.GetValueOrNull(message.ToEmployeeId);
                    var owner = indexedEmployees.GetValueOrNull(message.OwnerEmployeeId);

                    // Om meddelandet riktar sig till frånvarande medarbetare eller systemadministratör som inte finns i vår databas.
                    if (from == null && message.Category == LanvoTo.Entities.MessageCategory.SystemMessage)
                    {
                        // A system message whose sender is unknown shows "System" with no Id,
                        // while any other unknown sender shows "N/a".
                        from = new Employee { Name = new EmployeeName("System", "", "") };
                    }
                    else if (from == null)
                    {
                        from = new Employee { Name = new EmployeeName("N/a", "", "") };
                    }
                    else
                    {
                        // Only Id, Name and EmployeeNumber are copied, so other employee fields
                        // are not carried into the message resource.
                        from = new Employee { Id = from.Id, Name = from.Name, EmployeeNumber = from.EmployeeNumber};
                    }

                    // Om meddelandet riktar sig till frånvarande medarbetare eller systemadministratör som inte finns i vår databas.
                    if (to != null)
                    {
                        to = new Employee { Id = to.Id, Name = to.Name, EmployeeNumber = to.EmployeeNumber };
                    }
                    else
                    {
                        // An unknown recipient gets the same "N/a" placeholder as an unknown
                        // sender.
                        to = new Employee { Name = new EmployeeName("N/a", "", "") };
                    }

                    // Unlike From and To, an owner missing from the index stays null rather than
                    // getting a placeholder.
                    if (owner != null)
                    {
                        owner = new Employee { Id = owner.Id, Name = owner.Name, EmployeeNumber = owner.EmployeeNumber };
                    }


                    // A null ReadAt becomes DateTime.MinValue with ReadAtSpecified false, so the
                    // Specified flag tells whether ReadAt holds a real time.
                    var res =
                        new InternalMessage
                            {
                                MessageId = message.Id.ToIdentifier(),
                                From = from,
                                To = to,
                                Owner = owner,
                                Subject = _cryptoService.DecryptString(message.Subject),
                                Content = _cryptoService.DecryptString(message.Content),
                                Status = message.Status.ToBocif(),
                                Category = message.Category.ToBocif(),
                                SentAt = message.SentAt,
                                ReadAt = message.ReadAt ?? DateTime.MinValue,
                                ReadAtSpecified = message.ReadAt.HasValue,
                            };

                    // Results are produced lazily, so decryption of each row happens only as the
                    // caller enumerates.
                    yield return new KeyValuePair<Entities.Message, Message>(message, res);
                }
            }
        }

        public override EntityQuery GetQuery()
        {
            Authorization.AssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.ReadPersonalMessage);

            MessageEntityQuery query = new MessageEntityQuery(_cryptoService);

            if (Authorization.CurrentEmployeeId == null)
            {
                throw new UnauthorizedAccessException("Ingen inloggning hittad.");
            }

            // A flag is true only for the exact string "true"; a missing Parameters map, a missing
            // key, "True" or "1" all give false.
            bool onlyPersonal = Filter.Parameters != null && Filter.Parameters.ContainsKey("onlyPersonal") && Filter.Parameters["onlyPersonal"] == "true";
            bool onlyInfo = Filter.Parameters != null && Filter.Parameters.ContainsKey("onlyInfo") && Filter.Parameters["onlyInfo"] == "true";
            bool onlyInquiry = Filter.Parameters != null && Filter.Parameters.ContainsKey("onlyInquiry") && Filter.Parameters["onlyInquiry"] == "true";

            // The branches run in priority order: MessageId, then onlyPersonal, onlyInquiry and
            // onlyInfo. For example, onlyPersonal=true with onlyInfo=true returns only personal
            // messages. Every branch restricts rows to OwnerEmployeeId equal to the current
            // employee.
            if (ResourceContext.MessageId != null)
            {
                query.Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value && o.Id == ResourceContext.MessageId.Value);
            }
            else if (onlyPersonal)
            {
                query.Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value && o.Category == LanvoTo.Entities.MessageCategory.PersonalMessage);
            }
            else if (onlyInquiry)
            {
                query.Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value && o.Category == LanvoTo.Entities.MessageCategory.InquiryMessage);
            }
            else if (onlyInfo)
            {
                query.Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value && o.Category == LanvoTo.Entities.MessageCategory.InfoMessage);
            }
            else
            {
                query.Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value);
            }

            // This employee query supplies the sender, recipient and owner details that
            // GetResultsInternal joins by Id.
            query.EmployeeEntityQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);


            return query;
        }

        /// <summary>
        /// Only EmailMessage and InternalMessage are acted on; any other resource type returns null
        /// without saving anything.
        /// </summary>
        protected override Entities.Message CreateEntity(Message resource)
        {            
            // The email path checks for a global right first and falls back to the employee right.
            // It then sends the mail and returns null, because no row is stored.
            if (resource is EmailMessage)
            {
                // Ej sparat för denna gång, men vi skickar mailet
                if (!Authorization.TryAssertGlobalRight(RightsAttribute.SendPersonalMessage))
                    Authorization.AssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.SendPersonalMessage);
                SendEmail((EmailMessage)resource);
                return null;
            }
            if (resource is InternalMessage)
            {

                Authorization.AssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.SendPersonalMessage);

                InternalMessage mdsr = (InternalMessage)resource;

                // Om systemmeddelande size ska vara tillsatt
                var isSystemMessage = mdsr.Category == MessageCategory.SystemMessage;

                // Ska vara satt
                if (string.IsNullOrEmpty(mdsr.Subject))
                {
                    // A null subject becomes "", so the Subject check in CheckIntegrity passes. An
                    // empty subject is allowed, but empty content is not.
                    mdsr.Subject = "";
                }


                // Kolla integriteten till våra krav
                CheckIntegrity(mdsr, isSystemMessage);

                // Both copies get this single timestamp. UpdateEntity relies on an equal SentAt to
                // find the partner copy of an inquiry.
                DateTime currentTime = DateTime.Now;


                // Först skapas själva meddelandet och sparas hos författaren
                Entities.Message entityMessage = QueryContext.Entities.Message.New();

                // For non-system messages, the sender must be the caller, and the sender id is
                // stored. System messages leave FromEmployeeId unset.
                if (!isSystemMessage)
                {
                    if (mdsr.From.Id.ToInternalId().Value != Authorization.CurrentEmployeeId.Value)
                    {
                        throw new UnauthorizedAccessException("Går ej att skicka meddelanden som någon annan.");
                    }
                    entityMessage.FromEmployeeId = mdsr.From.Id.ToInternalId();
                }

                // Ett systemmeddelande utan avsändare sparas hos den som skickar det.
                entityMessage.OwnerEmployeeId = mdsr.From != null && mdsr.From.Id != null ? mdsr.From.Id.ToInternalId().Value : Authorization.CurrentEmployeeId.Value;
                entityMessage.ToEmployeeId = mdsr.To.Id.ToInternalId().Value;
                entityMessage.Subject = _cryptoService.EncryptToString(mdsr.Subject);
                entityMessage.Content = _cryptoService.EncryptToString(mdsr.Content);
                entityMessage.Category = mdsr.Category.ToEntity();
                entityMessage.Status = LanvoTo.Entities.MessageStatus.Unread;
                entityMessage.SentAt = currentTime;
                entityMessage.Save();


                // Sedan skickas det till mottagaren
                Entities.Message myEntityMessage = QueryContext.Entities.Message.New();

                // The recipient copy repeats the sender rules, so a system message has no
                // FromEmployeeId in either row.
                if (!isSystemMessage)
                {
                    myEntityMessage.FromEmployeeId = mdsr.From.Id.ToInternalId();
                }

                // The recipient copy is owned by the recipient, so it shows in their GetQuery
                // results and they alone can update or delete it.
                myEntityMessage.OwnerEmployeeId = mdsr.To.Id.ToInternalId().Value;
                myEntityMessage.ToEmployeeId = mdsr.To.Id.ToInternalId().Value;
                myEntityMessage.Subject = _cryptoService.EncryptToString(mdsr.Subject);
                myEntityMessage.Content = _cryptoService.EncryptToString(mdsr.Content);
                myEntityMessage.Category = mdsr.Category.ToEntity();
                myEntityMessage.Status = LanvoTo.Entities.MessageStatus.Unread;
                myEntityMessage.SentAt = currentTime;
                myEntityMessage.Save();

                

                // The notification is keyed to the recipient's id, and the returned entity is the
                // sender's copy.
                Notify.ResourceCreated(this,mdsr.To.Id.ToInternalId().Value);

                return entityMessage;
            }

            return null;
        }

        /// <summary>
        /// Only the owner of a row may change its status.
        /// </summary>
        protected override void UpdateEntity(Message resource, Entities.Message entity)
        {           
            if (entity.OwnerEmployeeId != Authorization.CurrentEmployeeId.Value)
            {
                throw new UnauthorizedAccessException("Går ej att ändra någon annans meddelanden.");
            }

            DateTime currentTime = DateTime.Now;

            entity.Status = resource.Status.ToEntity();
            // ReadAt is set to the current time on every update, whatever status is sent.
            entity.ReadAt = currentTime;
            entity.Save();

            // For an inquiry, the partner row is found by equal To, From, Category, stored Content
            // and SentAt, excluding this row's Id. Content is compared as the stored encrypted
            // strings. Only the first match is used, and if none is found only this row changes.
            if (entity.Category == LanvoTo.Entities.MessageCategory.InquiryMessage)
            {
                Entities.Message myEntity = (Entities.Message)(QueryContext.Entities.Message.LoadForUpdate(o => 
                    o.Id != entity.Id &&
                    o.ToEmployeeId == entity.ToEmployeeId &&
                    o.FromEmployeeId == entity.FromEmployeeId && 
                    o.Category == entity.Category &&
                    o.Content == entity.Content &&
                    o.SentAt == entity.SentAt).FirstOrNull());

                if (myEntity != null)
                {
                    myEntity.Status = resource.Status.ToEntity();
                    myEntity.ReadAt = currentTime;
                    myEntity.Save();
                }
            }

            // The update notification goes to the row's recipient id.
            Notify.ResourceUpdated(this, entity.ToEmployeeId);
        }

        protected override void DeleteEntity(Message resourceToDelete, Entities.Message entityToDelete)
        {
            // Delete needs both the right and ownership, and it removes only this row; the other
            // party's copy stays.
            Authorization.AssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.DeletePersonalMessage);

            // Om meddelandet inte äger mig så får jag ta bort i, jag har här istället
            if (entityToDelete.OwnerEmployeeId != Authorization.CurrentEmployeeId.Value)
            {
                throw new UnauthorizedAccessException("Går ej att ta bort någon annans meddelanden.");
            }

            // The owner id is read before Delete so the notification still has it after the row is
            // gone.
            int ownerEmployeeId = entityToDelete.OwnerEmployeeId;
            
            entityToDelete.Delete();

            Notify.ResourceDeleted(this, ownerEmployeeId);
        }



        private void SendEmail(EmailMessage resource)
        {
            // Ladda mailsettings
            TsMasterConfig.MailSettings mailSettings = TsMasterConfig.MailSettings.Default;

            // Default mail settings are used unless a TsMaster configuration file name is set, in
            // which case that file's settings replace them.
            MailMessage message = new MailMessage();

            // Each address is added as given, and MailAddressCollection.Add throws FormatException
            // for a malformed address.
            foreach (String s in resource.To)
            {
                message.To.Add(s);
            }
            
            // Om vi kör med web.config istället för TsMaster.config.xml
            // Hämta TSMaster  config filen som systemadministratören angav i TLE Tillvalsverktyget  
            TsMasterConfig.ConfigurationState tsMasterConfig;
            if (TsMasterConfig.ConfigurationState.DefaultFilename != null)
            {
                using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(TsMasterConfig.ConfigurationState.DefaultFilename))
                {
                    // With no resolver, external resources referenced from the XML file are not
                    // fetched while it is read.
                    reader.XmlResolver = null;
                    tsMasterConfig = TsMasterConfig.ConfigurationState.Load(reader);
                    mailSettings = tsMasterConfig.MailSettings;
                }
            }
            

            message.Subject = resource.Subject;
            // The sender address comes from mail settings, not from the resource.
            message.From = new MailAddress(mailSettings.From);
            message.Body = resource.Content;

            // The client uses the configured login instead of default credentials. Send blocks
            // until done and throws on failure, and that exception reaches the CreateEntity
            // caller.
            SmtpClient smtp = new SmtpClient(mailSettings.SmtpServer)
            {
                EnableSsl = mailSettings.EnableSsl,
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential(mailSettings.AccountLogin, mailSettings.AccountPassword),
                Port = mailSettings.Port,
                DeliveryMethod = SmtpDeliveryMethod.Network
            };
            smtp.Send(message);
        }

        /// <summary>
        /// Verifierar kraven för modtagaren och avsändaren angående meddelandet.
        /// </summary>
        /// <param name="message">Personalmeddelandet som ska sparas i databasen</param>
        /// <param name="isSystemMessage">Hållt om avsändaren är systemmeddelanden eller ett vanligt meddelande.</param>
        private void CheckIntegrity(InternalMessage message, bool isSystemMessage)
        {
            // A sender is required only for non-system messages, while a recipient is always
            // required.
            if (!isSystemMessage)
            {
                if (message.From == null || message.From.Id == null)
                {
                    throw ValueMissingException.ForResource<Message>("From");
                }
            }

            if (message.To == null || message.To.Id == null)
            {
                throw ValueMissingException.ForResource<Message>("To");
            }

            // Sender and recipient are compared by internal id whenever both are present,
            // including for system messages that carry a sender.
            if (message.From != null && message.From.Id != null && message.To.Id.ToInternalId().Value == message.From.Id.ToInternalId().Value)
            {
                throw new InvalidValueException("Avsändare och mottagare är samma.");
            }

            // CreateEntity turns a null or empty Subject into "" before calling here, so on that
            // path this check does not fail.
            if (message.Subject == null)
            {
                throw ValueMissingException.ForResource<Message>("Subject");
            }

            // Content must be non-empty, so a null or "" body is rejected before any row is
            // created.
            if (string.IsNullOrEmpty(message.Content))
            {
                throw ValueMissingException.ForResource<Message>("Content");
            }
        }
    }
}
