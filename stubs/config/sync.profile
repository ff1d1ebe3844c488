# Sample exchange profile for the AS4 client replacement.
Pattern=Two-Way/Sync
OwnerName=Sample Lodging Agency
OwnerRole=Intermediary
OwnerBusinessId=12345678901
OwnerBusinessIdType=ABN
