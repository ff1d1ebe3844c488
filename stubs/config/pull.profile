# Sample exchange profile for the AS4 client replacement.
Pattern=One-Way/Pull
OwnerName=Sample Lodging Agency
OwnerRole=Intermediary
OwnerBusinessId=12345678901
OwnerBusinessIdType=ABN
